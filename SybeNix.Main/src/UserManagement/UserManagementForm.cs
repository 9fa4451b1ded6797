/*
 * Runs a four-tab dialog for a project's users, user groups with their members, LDAP import
 * configurations and user-management options. Protected virtual connector methods supply and store
 * the data; by default they go through MainHost.Current and its current project. After each
 * command, the affected grids are rebuilt from fresh arrays and UpdateUI recomputes which menu
 * items are enabled from the grid selections. Load records the logged-in user before filling the
 * lists. Shown sizes the splitter and starts a backend notify. FormClosing saves state, notifies
 * the server when users changed, and then invalidates the data cache. A local counter of activated
 * and deactivated users is checked against the license counts from the last notify.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTab;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.General.Base;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using ExtendedControlsLibrary.Skinning.CustomSplitContainer;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Specialized;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Properties;
using SybeNix.Main.ServerBackend;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Users;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.SettingProperties;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;

namespace SybeNix.Main.UserManagement
{
	/// <summary>
	/// A dialog form whose data access sits behind protected virtual methods. A subclass can
	/// override them to use another source, another store or other message boxes without touching
	/// the command logic.
	/// </summary>
	public class UserManagementForm : ExtendedFormBase
	{
		#region Variables

		/// <summary>
		/// Set on Load and compared by IsCurrentUser. Anything that deletes or removes users before
		/// Load would have no user to compare against.
		/// </summary>
		private User _currentUser;
		// Zählt lokal angelegte bzw. aktivierte Nutzer (abzüglich Löschungen/Deaktivierungen),
		// damit die UI die Lizenzkapazität selbst respektiert.
		private int _localUserAddCount;
		/// <summary>
		/// Set only when users are created, edited or deleted here. FillControlsToItem reads it and
		/// clears it.
		/// </summary>
		private bool _somethingForServerChanged;

		#endregion Variables

		#region Designer Variables

		/// <summary>
		/// Owns the timers, popup menus and bar manager created with it, and Dispose releases them
		/// along with the form.
		/// </summary>
		private IContainer components;
		/// <summary>
		/// Not created by the designer code; InitializeManagementLayout creates it and reparents
		/// the tab control into it.
		/// </summary>
		private TablePanel mainTablePanel;
		/// <summary>
		/// Debounces the user filter box: each keystroke restarts the 500 ms interval, and the tick
		/// filters once and stops the timer.
		/// </summary>
		private System.Windows.Forms.Timer usersFilterTimer;
		private System.Windows.Forms.Timer userGroupsFilterTimer;
		private PopupMenu usersPopupMenu;
		private BarManager barManager1;
		private BarDockControl barDockControlTop;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlLeft;
		private BarDockControl barDockControlRight;
		/// <summary>
		/// Holds the users, groups, LDAP and options pages; the runtime layout moves it into
		/// mainTablePanel.
		/// </summary>
		private MyXtraTabControl userManagementTabControl;
		private MyXtraTabPage usersTabPage;
		private MyXtraTabPage userGroupsTabPage;
		private MyXtraTabPage activeDirectoryTabPage;
		private MyXtraTabPage optionsTabPage;
		private MySimpleButton buttonClose;
		private PopupMenu userGroupsPopupMenu;
		private PopupMenu userGroupMembersPopupMenu;
		private PopupMenu activeDirectoryPopupMenu;
		private PopupMenu optionsPopupMenu;
		private MyDropDownButton dropDownButton1;
		private MyDropDownButton dropDownButton2;
		/// <summary>
		/// Splits the groups page into the group list and the member list of the selected group.
		/// </summary>
		private MySimpleSplitContainerControl splitContainerControl1;
		private MyDropDownButton dropDownButton4;
		private MyDropDownButton dropDownButton5;
		private MyDropDownButton dropDownButton3;
		private MyGridControl usersGrid;
		private MyGridView usersListView;
		private BarButtonItem buttonNewUser;
		private BarButtonItem buttonEditUser;
		private BarButtonItem buttonDeleteUser;
		private BarButtonItem buttonNewGroup;
		private BarButtonItem buttonEditGroup;
		private BarButtonItem buttonDeleteGroup;
		private BarButtonItem buttonAddExistingUser;
		private BarButtonItem buttonRemoveUserFromGroup;
		private BarButtonItem buttonEditGroupMember;
		private BarButtonItem buttonDeleteGroupMember;
		private BarButtonItem buttonNewConfiguration;
		private BarButtonItem buttonEditConfiguration;
		private BarButtonItem buttonDeleteConfiguration;
		private BarButtonItem buttonCloneConfiguration;
		private BarButtonItem buttonImport;
		private BarButtonItem buttonGeneratePermissionsReport;
		private GridColumn gridColumn1;
		private GridColumn gridColumn2;
		private GridColumn gridColumn3;
		private MyGridControl userGroupMembersGrid;
		private MyGridView userGroupMembersListView;
		private GridColumn gridColumn4;
		private GridColumn gridColumn5;
		private GridColumn gridColumn6;
		private MyGridControl userGroupsGrid;
		private MyGridView userGroupsListView;
		private GridColumn gridColumn7;
		private GridColumn gridColumn8;
		private GridColumn gridColumn10;
		private GridColumn gridColumn11;
		private GridColumn gridColumn12;
		private MyGridControl configurationsGrid;
		private MyGridView configurationsListView;
		private GridColumn nameGridColumn;
		private BarButtonItem projectSettingsToolStripMenuItem;
		private GridColumn directoryTypeGridColumn;
		/// <summary>
		/// A combo box used as a free-text filter. Its button at index 0 clears the text and is
		/// hidden while the text is blank.
		/// </summary>
		private MyComboBoxEdit usersFilterTextBox;
		private MyComboBoxEdit userGroupsFilterTextBox;
		/// <summary>
		/// Shows the object from GetUserManagementSettingsProvider, which is replaced each time
		/// InitiallyFillLists runs.
		/// </summary>
		private ExtendedPropertyGridControl propertyGrid;
		/// <summary>
		/// Designer footer that InitializeManagementLayout disposes after taking out the close
		/// button; a FormBottomPanel replaces it.
		/// </summary>
		private TablePanel formBottomPanel1;

		#endregion Designer Variables

		#region Protected connector methods

		#region Presentation

		/// <summary>
		/// Supplies the store both filter boxes restore from on Load and save to on closing. The
		/// base returns null, and each box receives the result of its own call.
		/// </summary>
		protected virtual IPersistentPairStorage GetFilterSettings()
		{
			return null;
		}

		/// <summary>
		/// Read once in Load into _currentUser, which IsCurrentUser compares against when users are
		/// deleted or removed from a group.
		/// </summary>
		protected virtual User GetCurrentUser()
		{
			return MainHost.Current.CurrentUser;
		}

		/// <summary>
		/// Receives the trimmed filter text, so blank input arrives as an empty string; the caller
		/// copies the result into an array before binding it.
		/// </summary>
		protected virtual IEnumerable<User> GetUsersFiltered(string filter)
		{
			return MainHost.Current.CurrentProject.UserManager.GetUsersFiltered(filter);
		}

		/// <summary>
		/// Same contract as the user filter; the result replaces the group grid's data source.
		/// </summary>
		protected virtual IEnumerable<UserGroup> GetUserGroupsFiltered(string filter)
		{
			return MainHost.Current.CurrentProject.UserManager.GetUserGroupsFiltered(filter);
		}

		/// <summary>
		/// Only called when exactly one group is selected; the members are copied to an array for
		/// the member grid.
		/// </summary>
		protected virtual IEnumerable<User> GetGroupMembers(UserGroup group)
		{
			return group.Users;
		}

		/// <summary>
		/// Feeds the configuration grid. The new and clone commands add entries to a
		/// configuration's OwningCollection and then store the settings.
		/// </summary>
		protected virtual IEnumerable<UserLdapImportConfiguration> GetLdapConfigurations()
		{
			return MainHost.Current.CurrentProject.Settings.LdapImportConfigurations;
		}

		/// <summary>
		/// Creates a new provider object for the property grid each time the lists are filled, so
		/// values reread after an import are shown.
		/// </summary>
		protected virtual object GetUserManagementSettingsProvider()
		{
			return new ProjectUserManagementSettingsPropertyGridProvider(MainHost.Current.CurrentProject.Project);
		}

		/// <summary>
		/// Called first in InitiallyFillLists, so the user, group and configuration lists are read
		/// after the caches are cleared.
		/// </summary>
		protected virtual void ClearProjectCaches()
		{
			MainHost.Current.CurrentProject.ClearAllCaches(true);
		}

		/// <summary>
		/// Triggered from the options menu; the form is passed to the export so it can act as owner
		/// of any UI it shows.
		/// </summary>
		protected virtual void ExportPermissionsReport()
		{
			new UserManagementPermissionsReportExcelExporter(MainHost.Current.CurrentProject).UIExport(this);
		}

		/// <summary>
		/// Last step of closing. The null-conditional call skips the invalidation when the querier
		/// has no cache manager.
		/// </summary>
		protected virtual void InvalidateDataCache()
		{
			MainHost.Current.CurrentProject.DataQuerier.CacheManager?.InvalidateData();
		}

		/// <summary>
		/// Changes are sent to the server fire-and-forget in the thread pool. A plain refresh can
		/// show a progress dialog instead.
		/// </summary>
		protected virtual void NotifyUserBackend(bool changed)
		{
			// FillControlsToItem passes true after users were changed here; Shown passes false for
			// the initial refresh.
			if(changed)
				new UserBackendCommunicationController().NotifyUsers(true, ServerBackendCallKind.FireAndForgetInThreadPool);
			else
				new UserBackendCommunicationController().NotifyUsers(ServerBackendCallKind.ShowProgressDialogIfApplicable);
		}

		#endregion Presentation

		#endregion Protected connector methods

		#region Constructor

		/// <summary>
		/// InitializeComponent ends by calling InitializeManagementLayout, so the runtime table
		/// layout is in place before Load runs.
		/// </summary>
		public UserManagementForm()
		{
			InitializeComponent();
		}

		#endregion Constructor

		#region Designer

		/// <summary>
		/// Controls in the Controls tree are disposed by the base form; components covers the
		/// non-visual parts such as timers and popup menus.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the designer controls and wires their events. The member grid reuses
		/// usersListView_RowCellStyle, so inactive members are shown in red like inactive users.
		/// InitializeManagementLayout runs after all EndInit calls and before ResumeLayout, so the
		/// rebuilt layout is included in the first layout pass.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			var resources = new ComponentResourceManager(typeof(UserManagementForm));
			var editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
			var serializableAppearanceObject1 = new SerializableAppearanceObject();
			var serializableAppearanceObject2 = new SerializableAppearanceObject();
			var serializableAppearanceObject3 = new SerializableAppearanceObject();
			var serializableAppearanceObject4 = new SerializableAppearanceObject();
			var editorButtonImageOptions2 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
			var serializableAppearanceObject5 = new SerializableAppearanceObject();
			var serializableAppearanceObject6 = new SerializableAppearanceObject();
			var serializableAppearanceObject7 = new SerializableAppearanceObject();
			var serializableAppearanceObject8 = new SerializableAppearanceObject();
			splitContainerControl1 = new MySimpleSplitContainerControl();
			userGroupsFilterTextBox = new MyComboBoxEdit();
			userGroupsGrid = new MyGridControl();
			userGroupsListView = new MyGridView();
			gridColumn11 = new GridColumn();
			gridColumn7 = new GridColumn();
			gridColumn8 = new GridColumn();
			barManager1 = new BarManager(components);
			barDockControlTop = new BarDockControl();
			barDockControlBottom = new BarDockControl();
			barDockControlLeft = new BarDockControl();
			barDockControlRight = new BarDockControl();
			buttonNewUser = new BarButtonItem();
			buttonEditUser = new BarButtonItem();
			buttonDeleteUser = new BarButtonItem();
			buttonNewGroup = new BarButtonItem();
			buttonEditGroup = new BarButtonItem();
			buttonDeleteGroup = new BarButtonItem();
			buttonAddExistingUser = new BarButtonItem();
			buttonRemoveUserFromGroup = new BarButtonItem();
			buttonEditGroupMember = new BarButtonItem();
			buttonDeleteGroupMember = new BarButtonItem();
			buttonNewConfiguration = new BarButtonItem();
			buttonEditConfiguration = new BarButtonItem();
			buttonDeleteConfiguration = new BarButtonItem();
			buttonCloneConfiguration = new BarButtonItem();
			buttonImport = new BarButtonItem();
			buttonGeneratePermissionsReport = new BarButtonItem();
			projectSettingsToolStripMenuItem = new BarButtonItem();
			dropDownButton4 = new MyDropDownButton();
			userGroupsPopupMenu = new PopupMenu(components);
			userGroupMembersGrid = new MyGridControl();
			userGroupMembersListView = new MyGridView();
			gridColumn12 = new GridColumn();
			gridColumn4 = new GridColumn();
			gridColumn5 = new GridColumn();
			gridColumn6 = new GridColumn();
			dropDownButton5 = new MyDropDownButton();
			userGroupMembersPopupMenu = new PopupMenu(components);
			usersFilterTimer = new System.Windows.Forms.Timer(components);
			userGroupsFilterTimer = new System.Windows.Forms.Timer(components);
			usersPopupMenu = new PopupMenu(components);
			buttonClose = new MySimpleButton();
			userManagementTabControl = new MyXtraTabControl();
			usersTabPage = new MyXtraTabPage();
			usersFilterTextBox = new MyComboBoxEdit();
			usersGrid = new MyGridControl();
			usersListView = new MyGridView();
			gridColumn10 = new GridColumn();
			gridColumn1 = new GridColumn();
			gridColumn2 = new GridColumn();
			gridColumn3 = new GridColumn();
			dropDownButton1 = new MyDropDownButton();
			userGroupsTabPage = new MyXtraTabPage();
			activeDirectoryTabPage = new MyXtraTabPage();
			dropDownButton3 = new MyDropDownButton();
			activeDirectoryPopupMenu = new PopupMenu(components);
			configurationsGrid = new MyGridControl();
			configurationsListView = new MyGridView();
			nameGridColumn = new GridColumn();
			directoryTypeGridColumn = new GridColumn();
			optionsTabPage = new MyXtraTabPage();
			propertyGrid = new ExtendedPropertyGridControl();
			dropDownButton2 = new MyDropDownButton();
			optionsPopupMenu = new PopupMenu(components);
			formBottomPanel1 = new TablePanel();
			((ISupportInitialize)splitContainerControl1).BeginInit();
			splitContainerControl1.Panel1.SuspendLayout();
			splitContainerControl1.Panel2.SuspendLayout();
			splitContainerControl1.SuspendLayout();
			((ISupportInitialize)userGroupsFilterTextBox.Properties).BeginInit();
			((ISupportInitialize)userGroupsGrid).BeginInit();
			((ISupportInitialize)userGroupsListView).BeginInit();
			((ISupportInitialize)barManager1).BeginInit();
			((ISupportInitialize)userGroupsPopupMenu).BeginInit();
			((ISupportInitialize)userGroupMembersGrid).BeginInit();
			((ISupportInitialize)userGroupMembersListView).BeginInit();
			((ISupportInitialize)userGroupMembersPopupMenu).BeginInit();
			((ISupportInitialize)usersPopupMenu).BeginInit();
			((ISupportInitialize)userManagementTabControl).BeginInit();
			userManagementTabControl.SuspendLayout();
			usersTabPage.SuspendLayout();
			((ISupportInitialize)usersFilterTextBox.Properties).BeginInit();
			((ISupportInitialize)usersGrid).BeginInit();
			((ISupportInitialize)usersListView).BeginInit();
			userGroupsTabPage.SuspendLayout();
			activeDirectoryTabPage.SuspendLayout();
			((ISupportInitialize)activeDirectoryPopupMenu).BeginInit();
			((ISupportInitialize)configurationsGrid).BeginInit();
			((ISupportInitialize)configurationsListView).BeginInit();
			optionsTabPage.SuspendLayout();
			((ISupportInitialize)optionsPopupMenu).BeginInit();
			formBottomPanel1.SuspendLayout();
			SuspendLayout();
			// 
			// splitContainerControl1
			// 
			splitContainerControl1.BackColor = Color.FromArgb(240, 240, 240);
			resources.ApplyResources(splitContainerControl1, "splitContainerControl1");
			splitContainerControl1.FixedPanel = FixedPanel.Panel2;
			splitContainerControl1.Name = "splitContainerControl1";
			splitContainerControl1.Panel1.Controls.Add(userGroupsFilterTextBox);
			splitContainerControl1.Panel1.Controls.Add(userGroupsGrid);
			splitContainerControl1.Panel1.Controls.Add(dropDownButton4);
			resources.ApplyResources(splitContainerControl1.Panel1, "splitContainerControl1.Panel1");
			splitContainerControl1.Panel2.Controls.Add(userGroupMembersGrid);
			splitContainerControl1.Panel2.Controls.Add(dropDownButton5);
			resources.ApplyResources(splitContainerControl1.Panel2, "splitContainerControl1.Panel2");
			// 
			// userGroupsFilterTextBox
			// 
			resources.ApplyResources(userGroupsFilterTextBox, "userGroupsFilterTextBox");
			userGroupsFilterTextBox.Name = "userGroupsFilterTextBox";
			userGroupsFilterTextBox.Properties.Appearance.Font = (Font)resources.GetObject("userGroupsFilterTextBox.Properties.Appearance.Font");
			userGroupsFilterTextBox.Properties.Appearance.Options.UseFont = true;
			userGroupsFilterTextBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
			{
				new DevExpress.XtraEditors.Controls.EditorButton(
					(DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("userGroupsFilterTextBox.Properties.Buttons"),
					resources.GetString("userGroupsFilterTextBox.Properties.Buttons1"),
					(int)resources.GetObject("userGroupsFilterTextBox.Properties.Buttons2"),
					(bool)resources.GetObject("userGroupsFilterTextBox.Properties.Buttons3"),
					(bool)resources.GetObject("userGroupsFilterTextBox.Properties.Buttons4"),
					(bool)resources.GetObject("userGroupsFilterTextBox.Properties.Buttons5"),
					editorButtonImageOptions1,
					new KeyShortcut(Keys.None),
					serializableAppearanceObject1,
					serializableAppearanceObject2,
					serializableAppearanceObject3,
					serializableAppearanceObject4,
					resources.GetString("userGroupsFilterTextBox.Properties.Buttons6"),
					resources.GetObject("userGroupsFilterTextBox.Properties.Buttons7"),
					(SuperToolTip)resources.GetObject("userGroupsFilterTextBox.Properties.Buttons8"),
					(ToolTipAnchor)resources.GetObject("userGroupsFilterTextBox.Properties.Buttons9"))
			});
			userGroupsFilterTextBox.Properties.NullValuePrompt = resources.GetString("userGroupsFilterTextBox.Properties.NullValuePrompt");
			userGroupsFilterTextBox.Properties.ShowNullValuePrompt = ShowNullValuePromptOptions.EmptyValue | ShowNullValuePromptOptions.EditorFocused;
			userGroupsFilterTextBox.ButtonClick += userGroupsFilterTextBox_ButtonClick;
			userGroupsFilterTextBox.TextChanged += userGroupsFilterTextBox_TextChanged;
			userGroupsFilterTextBox.PreviewKeyDown += userGroupsFilterTextBox_PreviewKeyDown;
			// 
			// userGroupsGrid
			// 
			resources.ApplyResources(userGroupsGrid, "userGroupsGrid");
			userGroupsGrid.MainView = userGroupsListView;
			userGroupsGrid.MenuManager = barManager1;
			userGroupsGrid.Name = "userGroupsGrid";
			userGroupsGrid.ViewCollection.AddRange(new BaseView[] {userGroupsListView});
			// 
			// userGroupsListView
			// 
			userGroupsListView.Columns.AddRange(new[] {gridColumn11, gridColumn7, gridColumn8});
			resources.ApplyResources(userGroupsListView, "userGroupsListView");
			userGroupsListView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
			userGroupsListView.GridControl = userGroupsGrid;
			userGroupsListView.GroupCount = 1;
			userGroupsListView.Name = "userGroupsListView";
			userGroupsListView.OptionsBehavior.AllowIncrementalSearch = true;
			userGroupsListView.OptionsBehavior.AutoExpandAllGroups = true;
			userGroupsListView.OptionsBehavior.Editable = false;
			userGroupsListView.OptionsCustomization.AllowFilter = false;
			userGroupsListView.OptionsCustomization.AllowGroup = false;
			userGroupsListView.OptionsDetail.EnableMasterViewMode = false;
			userGroupsListView.OptionsSelection.EnableAppearanceFocusedCell = false;
			userGroupsListView.OptionsSelection.MultiSelect = true;
			userGroupsListView.OptionsView.GroupFooterShowMode = GroupFooterShowMode.Hidden;
			userGroupsListView.OptionsView.ShowGroupPanel = false;
			userGroupsListView.OptionsView.ShowIndicator = false;
			userGroupsListView.SortInfo.AddRange(new[] {new GridColumnSortInfo(gridColumn11, DevExpress.Data.ColumnSortOrder.Ascending)});
			userGroupsListView.RowCellStyle += userGroupsListView_RowCellStyle;
			userGroupsListView.SelectionChanged += userGroupsListView_SelectionChanged;
			userGroupsListView.FocusedRowChanged += userGroupsListView_FocusedRowChanged;
			userGroupsListView.DoubleClick += userGroupsListView_DoubleClick;
			// 
			// gridColumn11
			// 
			resources.ApplyResources(gridColumn11, "gridColumn11");
			gridColumn11.FieldName = "UICategoryName";
			gridColumn11.Name = "gridColumn11";
			// 
			// gridColumn7
			// 
			resources.ApplyResources(gridColumn7, "gridColumn7");
			gridColumn7.FieldName = "Name";
			gridColumn7.Name = "gridColumn7";
			// 
			// gridColumn8
			// 
			resources.ApplyResources(gridColumn8, "gridColumn8");
			gridColumn8.FieldName = "RoleName";
			gridColumn8.Name = "gridColumn8";
			// 
			// barManager1
			// 
			barManager1.DockControls.Add(barDockControlTop);
			barManager1.DockControls.Add(barDockControlBottom);
			barManager1.DockControls.Add(barDockControlLeft);
			barManager1.DockControls.Add(barDockControlRight);
			barManager1.Form = this;
			barManager1.Items.AddRange(new BarItem[]
			{
				buttonNewUser,
				buttonEditUser,
				buttonDeleteUser,
				buttonNewGroup,
				buttonEditGroup,
				buttonDeleteGroup,
				buttonAddExistingUser,
				buttonRemoveUserFromGroup,
				buttonEditGroupMember,
				buttonDeleteGroupMember,
				buttonNewConfiguration,
				buttonEditConfiguration,
				buttonDeleteConfiguration,
				buttonCloneConfiguration,
				buttonImport,
				buttonGeneratePermissionsReport,
				projectSettingsToolStripMenuItem
			});
			barManager1.MaxItemId = 17;
			// 
			// barDockControlTop
			// 
			barDockControlTop.CausesValidation = false;
			resources.ApplyResources(barDockControlTop, "barDockControlTop");
			barDockControlTop.Manager = barManager1;
			// 
			// barDockControlBottom
			// 
			barDockControlBottom.CausesValidation = false;
			resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
			barDockControlBottom.Manager = barManager1;
			// 
			// barDockControlLeft
			// 
			barDockControlLeft.CausesValidation = false;
			resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
			barDockControlLeft.Manager = barManager1;
			// 
			// barDockControlRight
			// 
			barDockControlRight.CausesValidation = false;
			resources.ApplyResources(barDockControlRight, "barDockControlRight");
			barDockControlRight.Manager = barManager1;
			// 
			// buttonNewUser
			// 
			resources.ApplyResources(buttonNewUser, "buttonNewUser");
			buttonNewUser.Id = 0;
			buttonNewUser.Name = "buttonNewUser";
			buttonNewUser.ItemClick += buttonNewUser_Click;
			// 
			// buttonEditUser
			// 
			resources.ApplyResources(buttonEditUser, "buttonEditUser");
			buttonEditUser.Id = 1;
			buttonEditUser.Name = "buttonEditUser";
			buttonEditUser.ItemClick += buttonEditUser_Click;
			// 
			// buttonDeleteUser
			// 
			resources.ApplyResources(buttonDeleteUser, "buttonDeleteUser");
			buttonDeleteUser.Id = 2;
			buttonDeleteUser.Name = "buttonDeleteUser";
			buttonDeleteUser.ItemClick += buttonDeleteUser_Click;
			// 
			// buttonNewGroup
			// 
			resources.ApplyResources(buttonNewGroup, "buttonNewGroup");
			buttonNewGroup.Id = 3;
			buttonNewGroup.Name = "buttonNewGroup";
			buttonNewGroup.ItemClick += buttonNewUserGroup_Click;
			// 
			// buttonEditGroup
			// 
			resources.ApplyResources(buttonEditGroup, "buttonEditGroup");
			buttonEditGroup.Id = 4;
			buttonEditGroup.Name = "buttonEditGroup";
			buttonEditGroup.ItemClick += buttonEditUserGroup_Click;
			// 
			// buttonDeleteGroup
			// 
			resources.ApplyResources(buttonDeleteGroup, "buttonDeleteGroup");
			buttonDeleteGroup.Id = 5;
			buttonDeleteGroup.Name = "buttonDeleteGroup";
			buttonDeleteGroup.ItemClick += buttonDeleteUserGroup_Click;
			// 
			// buttonAddExistingUser
			// 
			resources.ApplyResources(buttonAddExistingUser, "buttonAddExistingUser");
			buttonAddExistingUser.Id = 6;
			buttonAddExistingUser.Name = "buttonAddExistingUser";
			buttonAddExistingUser.ItemClick += buttonAddExistingUser_Click;
			// 
			// buttonRemoveUserFromGroup
			// 
			resources.ApplyResources(buttonRemoveUserFromGroup, "buttonRemoveUserFromGroup");
			buttonRemoveUserFromGroup.Id = 7;
			buttonRemoveUserFromGroup.Name = "buttonRemoveUserFromGroup";
			buttonRemoveUserFromGroup.ItemClick += buttonRemoveUserFromGroup_Click;
			// 
			// buttonEditGroupMember
			// 
			resources.ApplyResources(buttonEditGroupMember, "buttonEditGroupMember");
			buttonEditGroupMember.Id = 8;
			buttonEditGroupMember.Name = "buttonEditGroupMember";
			buttonEditGroupMember.ItemClick += buttonEditGroupMember_Click;
			// 
			// buttonDeleteGroupMember
			// 
			resources.ApplyResources(buttonDeleteGroupMember, "buttonDeleteGroupMember");
			buttonDeleteGroupMember.Id = 9;
			buttonDeleteGroupMember.Name = "buttonDeleteGroupMember";
			buttonDeleteGroupMember.ItemClick += buttonDeleteGroupMember_Click;
			// 
			// buttonNewConfiguration
			// 
			resources.ApplyResources(buttonNewConfiguration, "buttonNewConfiguration");
			buttonNewConfiguration.Id = 10;
			buttonNewConfiguration.Name = "buttonNewConfiguration";
			buttonNewConfiguration.ItemClick += buttonNewConfiguration_Click;
			// 
			// buttonEditConfiguration
			// 
			resources.ApplyResources(buttonEditConfiguration, "buttonEditConfiguration");
			buttonEditConfiguration.Id = 11;
			buttonEditConfiguration.Name = "buttonEditConfiguration";
			buttonEditConfiguration.ItemClick += buttonEditConfiguration_Click;
			// 
			// buttonDeleteConfiguration
			// 
			resources.ApplyResources(buttonDeleteConfiguration, "buttonDeleteConfiguration");
			buttonDeleteConfiguration.Id = 12;
			buttonDeleteConfiguration.Name = "buttonDeleteConfiguration";
			buttonDeleteConfiguration.ItemClick += buttonDeleteConfiguration_Click;
			// 
			// buttonCloneConfiguration
			// 
			resources.ApplyResources(buttonCloneConfiguration, "buttonCloneConfiguration");
			buttonCloneConfiguration.Id = 13;
			buttonCloneConfiguration.Name = "buttonCloneConfiguration";
			buttonCloneConfiguration.ItemClick += buttonCloneConfiguration_Click;
			// 
			// buttonImport
			// 
			resources.ApplyResources(buttonImport, "buttonImport");
			buttonImport.Id = 14;
			buttonImport.Name = "buttonImport";
			buttonImport.ItemClick += buttonImport_Click;
			// 
			// buttonGeneratePermissionsReport
			// 
			resources.ApplyResources(buttonGeneratePermissionsReport, "buttonGeneratePermissionsReport");
			buttonGeneratePermissionsReport.Id = 15;
			buttonGeneratePermissionsReport.Name = "buttonGeneratePermissionsReport";
			buttonGeneratePermissionsReport.ItemClick += buttonGeneratePermissionsReport_ItemClick;
			// 
			// projectSettingsToolStripMenuItem
			// 
			resources.ApplyResources(projectSettingsToolStripMenuItem, "projectSettingsToolStripMenuItem");
			projectSettingsToolStripMenuItem.Id = 16;
			projectSettingsToolStripMenuItem.Name = "projectSettingsToolStripMenuItem";
			projectSettingsToolStripMenuItem.ItemClick += projectSettingsToolStripMenuItem_Click;
			// 
			// dropDownButton4
			// 
			resources.ApplyResources(dropDownButton4, "dropDownButton4");
			dropDownButton4.Appearance.Font = (Font)resources.GetObject("dropDownButton4.Appearance.Font");
			dropDownButton4.Appearance.Options.UseFont = true;
			dropDownButton4.DropDownArrowStyle = DropDownArrowStyle.Default;
			dropDownButton4.DropDownControl = userGroupsPopupMenu;
			dropDownButton4.ImageOptions.Image = null;
			dropDownButton4.ImageOptions.Location = ImageLocation.MiddleLeft;
			dropDownButton4.MenuManager = barManager1;
			dropDownButton4.Name = "dropDownButton4";
			// 
			// userGroupsPopupMenu
			// 
			userGroupsPopupMenu.LinksPersistInfo.AddRange(new[]
			{
				new LinkPersistInfo(buttonNewGroup),
				new LinkPersistInfo(buttonEditGroup),
				new LinkPersistInfo(buttonDeleteGroup, true)
			});
			userGroupsPopupMenu.Manager = barManager1;
			userGroupsPopupMenu.Name = "userGroupsPopupMenu";
			userGroupsPopupMenu.Popup += userGroupsPopupMenu_Popup;
			// 
			// userGroupMembersGrid
			// 
			resources.ApplyResources(userGroupMembersGrid, "userGroupMembersGrid");
			userGroupMembersGrid.MainView = userGroupMembersListView;
			userGroupMembersGrid.MenuManager = barManager1;
			userGroupMembersGrid.Name = "userGroupMembersGrid";
			userGroupMembersGrid.ViewCollection.AddRange(new BaseView[] {userGroupMembersListView});
			// 
			// userGroupMembersListView
			// 
			userGroupMembersListView.Columns.AddRange(new[] {gridColumn12, gridColumn4, gridColumn5, gridColumn6});
			resources.ApplyResources(userGroupMembersListView, "userGroupMembersListView");
			userGroupMembersListView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
			userGroupMembersListView.GridControl = userGroupMembersGrid;
			userGroupMembersListView.GroupCount = 1;
			userGroupMembersListView.Name = "userGroupMembersListView";
			userGroupMembersListView.OptionsBehavior.AllowIncrementalSearch = true;
			userGroupMembersListView.OptionsBehavior.AutoExpandAllGroups = true;
			userGroupMembersListView.OptionsBehavior.Editable = false;
			userGroupMembersListView.OptionsCustomization.AllowFilter = false;
			userGroupMembersListView.OptionsCustomization.AllowGroup = false;
			userGroupMembersListView.OptionsDetail.EnableMasterViewMode = false;
			userGroupMembersListView.OptionsSelection.EnableAppearanceFocusedCell = false;
			userGroupMembersListView.OptionsSelection.MultiSelect = true;
			userGroupMembersListView.OptionsView.GroupFooterShowMode = GroupFooterShowMode.Hidden;
			userGroupMembersListView.OptionsView.ShowGroupPanel = false;
			userGroupMembersListView.OptionsView.ShowIndicator = false;
			userGroupMembersListView.SortInfo.AddRange(new[] {new GridColumnSortInfo(gridColumn12, DevExpress.Data.ColumnSortOrder.Ascending)});
			userGroupMembersListView.RowCellStyle += usersListView_RowCellStyle;
			userGroupMembersListView.SelectionChanged += userGroupMembersListView_SelectionChanged;
			userGroupMembersListView.FocusedRowChanged += userGroupMembersListView_FocusedRowChanged;
			userGroupMembersListView.DoubleClick += userGroupMembersListView_DoubleClick;
			// 
			// gridColumn12
			// 
			resources.ApplyResources(gridColumn12, "gridColumn12");
			gridColumn12.FieldName = "UICategoryName";
			gridColumn12.Name = "gridColumn12";
			// 
			// gridColumn4
			// 
			resources.ApplyResources(gridColumn4, "gridColumn4");
			gridColumn4.FieldName = "NameIntelli";
			gridColumn4.Name = "gridColumn4";
			// 
			// gridColumn5
			// 
			resources.ApplyResources(gridColumn5, "gridColumn5");
			gridColumn5.FieldName = "SamName";
			gridColumn5.Name = "gridColumn5";
			// 
			// gridColumn6
			// 
			resources.ApplyResources(gridColumn6, "gridColumn6");
			gridColumn6.FieldName = "EMail";
			gridColumn6.Name = "gridColumn6";
			// 
			// dropDownButton5
			// 
			resources.ApplyResources(dropDownButton5, "dropDownButton5");
			dropDownButton5.Appearance.Font = (Font)resources.GetObject("dropDownButton5.Appearance.Font");
			dropDownButton5.Appearance.Options.UseFont = true;
			dropDownButton5.DropDownArrowStyle = DropDownArrowStyle.Default;
			dropDownButton5.DropDownControl = userGroupMembersPopupMenu;
			dropDownButton5.ImageOptions.Image = null;
			dropDownButton5.ImageOptions.Location = ImageLocation.MiddleLeft;
			dropDownButton5.MenuManager = barManager1;
			dropDownButton5.Name = "dropDownButton5";
			// 
			// userGroupMembersPopupMenu
			// 
			userGroupMembersPopupMenu.LinksPersistInfo.AddRange(new[]
			{
				new LinkPersistInfo(buttonAddExistingUser),
				new LinkPersistInfo(buttonRemoveUserFromGroup),
				new LinkPersistInfo(buttonEditGroupMember, true),
				new LinkPersistInfo(buttonDeleteGroupMember)
			});
			userGroupMembersPopupMenu.Manager = barManager1;
			userGroupMembersPopupMenu.Name = "userGroupMembersPopupMenu";
			userGroupMembersPopupMenu.Popup += userGroupMembersPopupMenu_Popup;
			// 
			// usersFilterTimer
			// 
			usersFilterTimer.Interval = 500;
			usersFilterTimer.Tick += usersFilterTimer_Tick;
			// 
			// userGroupsFilterTimer
			// 
			userGroupsFilterTimer.Interval = 500;
			userGroupsFilterTimer.Tick += userGroupsFilterTimer_Tick;
			// 
			// usersPopupMenu
			// 
			usersPopupMenu.LinksPersistInfo.AddRange(new[]
			{
				new LinkPersistInfo(buttonNewUser),
				new LinkPersistInfo(buttonEditUser),
				new LinkPersistInfo(buttonDeleteUser, true),
				new LinkPersistInfo(projectSettingsToolStripMenuItem)
			});
			usersPopupMenu.Manager = barManager1;
			usersPopupMenu.Name = "usersPopupMenu";
			// 
			// buttonClose
			// 
			resources.ApplyResources(buttonClose, "buttonClose");
			buttonClose.Appearance.Font = (Font)resources.GetObject("buttonClose.Appearance.Font");
			buttonClose.Appearance.Options.UseFont = true;
			buttonClose.DialogResult = DialogResult.Cancel;
			buttonClose.Name = "buttonClose";
			buttonClose.WantDrawFocusRectangle = true;
			// 
			// userManagementTabControl
			// 
			userManagementTabControl.AppearancePage.Header.Font = (Font)resources.GetObject("userManagementTabControl.AppearancePage.Header.Font");
			userManagementTabControl.AppearancePage.Header.Options.UseFont = true;
			resources.ApplyResources(userManagementTabControl, "userManagementTabControl");
			userManagementTabControl.Name = "userManagementTabControl";
			userManagementTabControl.SelectedTabPage = usersTabPage;
			userManagementTabControl.TabPages.AddRange(new XtraTabPage[] {usersTabPage, userGroupsTabPage, activeDirectoryTabPage, optionsTabPage});
			// 
			// usersTabPage
			// 
			usersTabPage.Controls.Add(usersFilterTextBox);
			usersTabPage.Controls.Add(usersGrid);
			usersTabPage.Controls.Add(dropDownButton1);
			usersTabPage.Name = "usersTabPage";
			resources.ApplyResources(usersTabPage, "usersTabPage");
			// 
			// usersFilterTextBox
			// 
			resources.ApplyResources(usersFilterTextBox, "usersFilterTextBox");
			usersFilterTextBox.Name = "usersFilterTextBox";
			usersFilterTextBox.Properties.Appearance.Font = (Font)resources.GetObject("usersFilterTextBox.Properties.Appearance.Font");
			usersFilterTextBox.Properties.Appearance.Options.UseFont = true;
			usersFilterTextBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[]
			{
				new DevExpress.XtraEditors.Controls.EditorButton(
					(DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("usersFilterTextBox.Properties.Buttons"),
					resources.GetString("usersFilterTextBox.Properties.Buttons1"),
					(int)resources.GetObject("usersFilterTextBox.Properties.Buttons2"),
					(bool)resources.GetObject("usersFilterTextBox.Properties.Buttons3"),
					(bool)resources.GetObject("usersFilterTextBox.Properties.Buttons4"),
					(bool)resources.GetObject("usersFilterTextBox.Properties.Buttons5"),
					editorButtonImageOptions2,
					new KeyShortcut(Keys.None),
					serializableAppearanceObject5,
					serializableAppearanceObject6,
					serializableAppearanceObject7,
					serializableAppearanceObject8,
					resources.GetString("usersFilterTextBox.Properties.Buttons6"),
					resources.GetObject("usersFilterTextBox.Properties.Buttons7"),
					(SuperToolTip)resources.GetObject("usersFilterTextBox.Properties.Buttons8"),
					(ToolTipAnchor)resources.GetObject("usersFilterTextBox.Properties.Buttons9"))
			});
			usersFilterTextBox.Properties.NullValuePrompt = resources.GetString("usersFilterTextBox.Properties.NullValuePrompt");
			usersFilterTextBox.Properties.ShowNullValuePrompt = ShowNullValuePromptOptions.EmptyValue | ShowNullValuePromptOptions.EditorFocused;
			usersFilterTextBox.ButtonClick += usersFilterTextBox_ButtonClick;
			usersFilterTextBox.TextChanged += usersFilterTextBox_TextChanged;
			usersFilterTextBox.PreviewKeyDown += usersFilterTextBox_PreviewKeyDown;
			// 
			// usersGrid
			// 
			resources.ApplyResources(usersGrid, "usersGrid");
			usersGrid.MainView = usersListView;
			usersGrid.MenuManager = barManager1;
			usersGrid.Name = "usersGrid";
			usersGrid.ViewCollection.AddRange(new BaseView[] {usersListView});
			// 
			// usersListView
			// 
			usersListView.Columns.AddRange(new[] {gridColumn10, gridColumn1, gridColumn2, gridColumn3});
			resources.ApplyResources(usersListView, "usersListView");
			usersListView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
			usersListView.GridControl = usersGrid;
			usersListView.GroupCount = 1;
			usersListView.Name = "usersListView";
			usersListView.OptionsBehavior.AllowIncrementalSearch = true;
			usersListView.OptionsBehavior.AutoExpandAllGroups = true;
			usersListView.OptionsBehavior.Editable = false;
			usersListView.OptionsCustomization.AllowFilter = false;
			usersListView.OptionsCustomization.AllowGroup = false;
			usersListView.OptionsDetail.EnableMasterViewMode = false;
			usersListView.OptionsSelection.EnableAppearanceFocusedCell = false;
			usersListView.OptionsSelection.MultiSelect = true;
			usersListView.OptionsView.GroupFooterShowMode = GroupFooterShowMode.Hidden;
			usersListView.OptionsView.ShowGroupPanel = false;
			usersListView.OptionsView.ShowIndicator = false;
			usersListView.SortInfo.AddRange(new[] {new GridColumnSortInfo(gridColumn10, DevExpress.Data.ColumnSortOrder.Ascending)});
			usersListView.RowCellStyle += usersListView_RowCellStyle;
			usersListView.SelectionChanged += usersListView_SelectionChanged;
			usersListView.FocusedRowChanged += usersListView_FocusedRowChanged;
			usersListView.DoubleClick += usersListView_DoubleClick;
			// 
			// gridColumn10
			// 
			resources.ApplyResources(gridColumn10, "gridColumn10");
			gridColumn10.FieldName = "UICategoryName";
			gridColumn10.Name = "gridColumn10";
			// 
			// gridColumn1
			// 
			resources.ApplyResources(gridColumn1, "gridColumn1");
			gridColumn1.FieldName = "NameIntelli";
			gridColumn1.Name = "gridColumn1";
			// 
			// gridColumn2
			// 
			resources.ApplyResources(gridColumn2, "gridColumn2");
			gridColumn2.FieldName = "SamName";
			gridColumn2.Name = "gridColumn2";
			// 
			// gridColumn3
			// 
			resources.ApplyResources(gridColumn3, "gridColumn3");
			gridColumn3.FieldName = "EMail";
			gridColumn3.Name = "gridColumn3";
			// 
			// dropDownButton1
			// 
			resources.ApplyResources(dropDownButton1, "dropDownButton1");
			dropDownButton1.Appearance.Font = (Font)resources.GetObject("dropDownButton1.Appearance.Font");
			dropDownButton1.Appearance.Options.UseFont = true;
			dropDownButton1.DropDownArrowStyle = DropDownArrowStyle.Default;
			dropDownButton1.DropDownControl = usersPopupMenu;
			dropDownButton1.ImageOptions.Image = null;
			dropDownButton1.ImageOptions.Location = ImageLocation.MiddleLeft;
			dropDownButton1.MenuManager = barManager1;
			dropDownButton1.Name = "dropDownButton1";
			// 
			// userGroupsTabPage
			// 
			userGroupsTabPage.Controls.Add(splitContainerControl1);
			userGroupsTabPage.Name = "userGroupsTabPage";
			resources.ApplyResources(userGroupsTabPage, "userGroupsTabPage");
			// 
			// activeDirectoryTabPage
			// 
			activeDirectoryTabPage.Controls.Add(dropDownButton3);
			activeDirectoryTabPage.Controls.Add(configurationsGrid);
			activeDirectoryTabPage.Name = "activeDirectoryTabPage";
			resources.ApplyResources(activeDirectoryTabPage, "activeDirectoryTabPage");
			// 
			// dropDownButton3
			// 
			resources.ApplyResources(dropDownButton3, "dropDownButton3");
			dropDownButton3.Appearance.Font = (Font)resources.GetObject("dropDownButton3.Appearance.Font");
			dropDownButton3.Appearance.Options.UseFont = true;
			dropDownButton3.DropDownArrowStyle = DropDownArrowStyle.Default;
			dropDownButton3.DropDownControl = activeDirectoryPopupMenu;
			dropDownButton3.ImageOptions.Image = null;
			dropDownButton3.ImageOptions.Location = ImageLocation.MiddleLeft;
			dropDownButton3.MenuManager = barManager1;
			dropDownButton3.Name = "dropDownButton3";
			// 
			// activeDirectoryPopupMenu
			// 
			activeDirectoryPopupMenu.LinksPersistInfo.AddRange(new[]
			{
				new LinkPersistInfo(buttonNewConfiguration),
				new LinkPersistInfo(buttonEditConfiguration),
				new LinkPersistInfo(buttonDeleteConfiguration, true),
				new LinkPersistInfo(buttonCloneConfiguration),
				new LinkPersistInfo(buttonImport, true)
			});
			activeDirectoryPopupMenu.Manager = barManager1;
			activeDirectoryPopupMenu.Name = "activeDirectoryPopupMenu";
			activeDirectoryPopupMenu.Popup += activeDirectoryPopupMenu_Popup;
			// 
			// configurationsGrid
			// 
			resources.ApplyResources(configurationsGrid, "configurationsGrid");
			configurationsGrid.MainView = configurationsListView;
			configurationsGrid.MenuManager = barManager1;
			configurationsGrid.Name = "configurationsGrid";
			configurationsGrid.ViewCollection.AddRange(new BaseView[] {configurationsListView});
			// 
			// configurationsListView
			// 
			configurationsListView.Columns.AddRange(new[] {nameGridColumn, directoryTypeGridColumn});
			resources.ApplyResources(configurationsListView, "configurationsListView");
			configurationsListView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
			configurationsListView.GridControl = configurationsGrid;
			configurationsListView.Name = "configurationsListView";
			configurationsListView.OptionsBehavior.AllowIncrementalSearch = true;
			configurationsListView.OptionsBehavior.AutoExpandAllGroups = true;
			configurationsListView.OptionsBehavior.Editable = false;
			configurationsListView.OptionsCustomization.AllowFilter = false;
			configurationsListView.OptionsCustomization.AllowGroup = false;
			configurationsListView.OptionsDetail.EnableMasterViewMode = false;
			configurationsListView.OptionsSelection.EnableAppearanceFocusedCell = false;
			configurationsListView.OptionsView.GroupFooterShowMode = GroupFooterShowMode.Hidden;
			configurationsListView.OptionsView.ShowGroupPanel = false;
			configurationsListView.OptionsView.ShowIndicator = false;
			configurationsListView.SelectionChanged += configurationsListView_SelectionChanged;
			configurationsListView.FocusedRowChanged += configurationsListView_FocusedRowChanged;
			configurationsListView.DoubleClick += configurationsListView_DoubleClick;
			// 
			// nameGridColumn
			// 
			resources.ApplyResources(nameGridColumn, "nameGridColumn");
			nameGridColumn.FieldName = "Name";
			nameGridColumn.Name = "nameGridColumn";
			// 
			// directoryTypeGridColumn
			// 
			resources.ApplyResources(directoryTypeGridColumn, "directoryTypeGridColumn");
			directoryTypeGridColumn.FieldName = "DirectoryTypeUserReadable";
			directoryTypeGridColumn.Name = "directoryTypeGridColumn";
			// 
			// optionsTabPage
			// 
			optionsTabPage.Controls.Add(propertyGrid);
			optionsTabPage.Controls.Add(dropDownButton2);
			optionsTabPage.Name = "optionsTabPage";
			resources.ApplyResources(optionsTabPage, "optionsTabPage");
			// 
			// propertyGrid
			// 
			resources.ApplyResources(propertyGrid, "propertyGrid");
			propertyGrid.Appearance.Font = (Font)resources.GetObject("propertyGrid.Appearance.Font");
			propertyGrid.Appearance.Options.UseFont = true;
			propertyGrid.Name = "propertyGrid";
			propertyGrid.ShowCategories = true;
			// 
			// dropDownButton2
			// 
			resources.ApplyResources(dropDownButton2, "dropDownButton2");
			dropDownButton2.Appearance.Font = (Font)resources.GetObject("dropDownButton2.Appearance.Font");
			dropDownButton2.Appearance.Options.UseFont = true;
			dropDownButton2.DropDownArrowStyle = DropDownArrowStyle.Default;
			dropDownButton2.DropDownControl = optionsPopupMenu;
			dropDownButton2.ImageOptions.Image = null;
			dropDownButton2.ImageOptions.Location = ImageLocation.MiddleLeft;
			dropDownButton2.MenuManager = barManager1;
			dropDownButton2.Name = "dropDownButton2";
			// 
			// optionsPopupMenu
			// 
			optionsPopupMenu.LinksPersistInfo.AddRange(new[]
			{
				new LinkPersistInfo(buttonGeneratePermissionsReport)
			});
			optionsPopupMenu.Manager = barManager1;
			optionsPopupMenu.Name = "optionsPopupMenu";
			optionsPopupMenu.Popup += optionsPopupMenu_Popup;
			// 
			// formBottomPanel1
			// 
			formBottomPanel1.Controls.Add(buttonClose);
			resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
			formBottomPanel1.Name = "formBottomPanel1";
			// 
			// UserManagementForm
			// 
			Appearance.Options.UseFont = true;
			AutoScaleDimensions = new SizeF(7f, 17f);
			AutoScaleMode = AutoScaleMode.Font;
			resources.ApplyResources(this, "$this");
			Controls.Add(userManagementTabControl);
			Controls.Add(formBottomPanel1);
			Controls.Add(barDockControlLeft);
			Controls.Add(barDockControlRight);
			Controls.Add(barDockControlBottom);
			Controls.Add(barDockControlTop);
			IconOptions.ShowIcon = false;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "UserManagementForm";
			ShowInTaskbar = false;
			FormClosing += UserManagementFormNew_FormClosing;
			Load += UserManagementFormNew_Load;
			Shown += UserManagementForm_Shown;
			splitContainerControl1.Panel1.ResumeLayout(false);
			splitContainerControl1.Panel2.ResumeLayout(false);
			((ISupportInitialize)splitContainerControl1).EndInit();
			splitContainerControl1.ResumeLayout(false);
			((ISupportInitialize)userGroupsFilterTextBox.Properties).EndInit();
			((ISupportInitialize)userGroupsGrid).EndInit();
			((ISupportInitialize)userGroupsListView).EndInit();
			((ISupportInitialize)barManager1).EndInit();
			((ISupportInitialize)userGroupsPopupMenu).EndInit();
			((ISupportInitialize)userGroupMembersGrid).EndInit();
			((ISupportInitialize)userGroupMembersListView).EndInit();
			((ISupportInitialize)userGroupMembersPopupMenu).EndInit();
			((ISupportInitialize)usersPopupMenu).EndInit();
			((ISupportInitialize)userManagementTabControl).EndInit();
			userManagementTabControl.ResumeLayout(false);
			usersTabPage.ResumeLayout(false);
			((ISupportInitialize)usersFilterTextBox.Properties).EndInit();
			((ISupportInitialize)usersGrid).EndInit();
			((ISupportInitialize)usersListView).EndInit();
			userGroupsTabPage.ResumeLayout(false);
			activeDirectoryTabPage.ResumeLayout(false);
			((ISupportInitialize)activeDirectoryPopupMenu).EndInit();
			((ISupportInitialize)configurationsGrid).EndInit();
			((ISupportInitialize)configurationsListView).EndInit();
			optionsTabPage.ResumeLayout(false);
			((ISupportInitialize)optionsPopupMenu).EndInit();
			formBottomPanel1.ResumeLayout(false);
			InitializeManagementLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion Designer

		#region UI Events

		private void usersListView_DoubleClick(object sender, EventArgs e)
		{
			// The button state is refreshed first, so Enabled reflects the row that was just
			// double-clicked.
			UpdateUI();
			// PerformClick raises ItemClick, so a double-click takes exactly the same path as
			// choosing Edit from the menu, including the selection check.
			if(buttonEditUser.Enabled)
			{
				buttonEditUser.PerformClick();
			}
		}

		/// <summary>
		/// Same pattern as the user grid: editing is enabled only when exactly one group is
		/// selected, so a double-click on a category row does nothing.
		/// </summary>
		private void userGroupsListView_DoubleClick(object sender, EventArgs e)
		{
			UpdateUI();
			if(buttonEditGroup.Enabled)
			{
				buttonEditGroup.PerformClick();
			}
		}

		/// <summary>
		/// A double-click on a member edits that user through coreEditUser, the same routine the
		/// user grid uses.
		/// </summary>
		private void userGroupMembersListView_DoubleClick(object sender, EventArgs e)
		{
			UpdateUI();
			if(buttonEditGroupMember.Enabled)
			{
				buttonEditGroupMember.PerformClick();
			}
		}

		/// <summary>
		/// Only a single selected configuration enables Edit, so the double-click opens at most one
		/// edit dialog.
		/// </summary>
		private void configurationsListView_DoubleClick(object sender, EventArgs e)
		{
			UpdateUI();
			if(buttonEditConfiguration.Enabled)
			{
				buttonEditConfiguration.PerformClick();
			}
		}

		/// <summary>
		/// Also called directly with null arguments from the Enter key and the clear button; the
		/// arguments are never read.
		/// </summary>
		private void usersFilterTimer_Tick(object sender, EventArgs e)
		{
			// The timer is stopped first so each pause filters once. This also cancels a pending
			// tick when the method is called directly.
			usersFilterTimer.Stop();

			// Trimming means "  abc " filters as "abc", and text made only of spaces filters like
			// an empty box.
			filterUsersList(usersFilterTextBox.Text.Trim());

			UpdateUI();
		}

		/// <summary>
		/// filterUserGroupsList also refills the member grid, so the members follow whatever group
		/// selection survives the new filter.
		/// </summary>
		private void userGroupsFilterTimer_Tick(object sender, EventArgs e)
		{
			userGroupsFilterTimer.Stop();
			filterUserGroupsList(userGroupsFilterTextBox.Text.Trim());
			UpdateUI();
		}

		/// <summary>
		/// Only Enter is handled here; other keys reach TextChanged and the debounce timer.
		/// </summary>
		private void userGroupsFilterTextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if(e.KeyCode == Keys.Enter)
			{
				e.IsInputKey = true;
				// Enter filters at once instead of waiting for the 500 ms timer. Marking the key
				// as input keeps the dialog from processing it as a command key.
				userGroupsFilterTimer_Tick(null, null);
				UpdateUI();
			}
		}

		private void userGroupsFilterTextBox_TextChanged(object sender, EventArgs e)
		{
			// Stop followed by Start restarts the 500 ms interval, so the list is filtered only
			// after typing pauses.
			userGroupsFilterTimer.Stop();
			userGroupsFilterTimer.Start();
			UpdateUI();
		}

		/// <summary>
		/// Users counterpart of the group filter's Enter handling: filter immediately and keep
		/// Enter out of the dialog's command processing.
		/// </summary>
		private void usersFilterTextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if(e.KeyCode == Keys.Enter)
			{
				e.IsInputKey = true;
				usersFilterTimer_Tick(null, null);
				UpdateUI();
			}
		}

		/// <summary>
		/// UpdateUI runs at once so the clear button appears or disappears with the text, even
		/// before the delayed filter runs.
		/// </summary>
		private void usersFilterTextBox_TextChanged(object sender, EventArgs e)
		{
			usersFilterTimer.Stop();
			usersFilterTimer.Start();
			UpdateUI();
		}

		/// <summary>
		/// Recomputes Enabled just before the menu opens, so its items match the current selection.
		/// </summary>
		private void userGroupsPopupMenu_Popup(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private void userGroupMembersPopupMenu_Popup(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private void activeDirectoryPopupMenu_Popup(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private void optionsPopupMenu_Popup(object sender, EventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// Focus and selection changes in the user grid only affect which commands are enabled.
		/// </summary>
		private void usersListView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			UpdateUI();
		}

		private void usersListView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// Changing the group focus or selection rebuilds the member grid. fillGroupMembersList
		/// calls UpdateUI again once the members are bound.
		/// </summary>
		private void userGroupsListView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			UpdateUI();

			fillGroupMembersList();
		}

		private void userGroupsListView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
		{
			UpdateUI();

			fillGroupMembersList();
		}

		private void userGroupMembersListView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			UpdateUI();
		}

		private void userGroupMembersListView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
		{
			UpdateUI();
		}

		private void configurationsListView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			UpdateUI();
		}

		private void configurationsListView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// Exports a permissions report through the connector; nothing in the grids changes.
		/// </summary>
		private void buttonGeneratePermissionsReport_ItemClick(object sender, ItemClickEventArgs e)
		{
			ExportPermissionsReport();
		}

		/// <summary>
		/// This handler also styles the member grid. Inactive users are shown in red, and design
		/// mode is skipped.
		/// </summary>
		private void usersListView_RowCellStyle(object sender, RowCellStyleEventArgs e)
		{
			if(DesignModeHelper.IsDesignMode)
			{
				return;
			}

			// GetRow returns the bound object. Group rows and objects that are not a User fail the
			// pattern and keep the default appearance.
			if(((GridView)sender).GetRow(e.RowHandle) is User user)
			{
				if(!user.IsActive)
				{
					e.Appearance.ForeColor = Color.Red;
				}
			}
		}

		/// <summary>
		/// Same rule for the group grid: a group whose IsActive is false is drawn in red.
		/// </summary>
		private void userGroupsListView_RowCellStyle(object sender, RowCellStyleEventArgs e)
		{
			if(DesignModeHelper.IsDesignMode)
			{
				return;
			}

			if(((GridView)sender).GetRow(e.RowHandle) is UserGroup group)
			{
				if(!group.IsActive)
				{
					e.Appearance.ForeColor = Color.Red;
				}
			}
		}

		private void usersFilterTextBox_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			// Button 0 is the clear button, which UpdateUI shows only while filter text exists.
			if(e.Button.Index == 0)
			{
				// Clearing the text raises TextChanged, which starts the timer again. The direct
				// tick call right after it stops the timer and filters immediately.
				usersFilterTextBox.Text = string.Empty;
				usersFilterTimer_Tick(null, null);
				UpdateUI();
			}
		}

		/// <summary>
		/// Group counterpart of the user clear button: clear the text, then filter at once so the
		/// timer started by TextChanged is cancelled.
		/// </summary>
		private void userGroupsFilterTextBox_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			if(e.Button.Index == 0)
			{
				userGroupsFilterTextBox.Text = string.Empty;
				userGroupsFilterTimer_Tick(null, null);
				UpdateUI();
			}
		}

		#endregion UI Events

		#region Group UI Commands

		/// <summary>
		/// Returns an unsaved group; it is stored only after the edit dialog returns OK.
		/// </summary>
		protected virtual UserGroup CreateUserGroup()
		{
			return MainHost.Current.CurrentProject.UserManager.CreateNewUserGroup();
		}

		/// <summary>
		/// Used as the predicate that stops the delete command when any selected group still has
		/// users.
		/// </summary>
		protected virtual bool HasGroupUsers(UserGroup group)
		{
			return group.HasUsers;
		}

		protected virtual void StoreUserGroup(UserGroup group)
		{
			group.Store();
		}

		protected virtual void ReloadUserGroup(UserGroup group)
		{
			group.Reload();
		}

		/// <summary>
		/// The lock is held for the whole delete and released even if Delete throws.
		/// </summary>
		protected virtual void DeleteUserGroup(UserGroup group)
		{
			using(group.Project.LockManager.Lock(group))
			{
				group.Delete();
			}
		}

		protected virtual DialogResult EditUserGroup(UserGroup group)
		{
			using(var f = new UserGroupEditForm {UserGroup = group})
			{
				return f.ShowDialog(this);
			}
		}

		/// <summary>
		/// Returns null when the selection dialog is not closed with OK; the caller treats null as
		/// cancelled.
		/// </summary>
		protected virtual UserCollection ChooseExistingUsers(UserGroupCollection groups)
		{
			using(var f = new UserSelectionForm())
			{
				f.Initialize(groups);
				return f.ShowDialog(this) == DialogResult.OK ? f.SelectedUsers : null;
			}
		}

		/// <summary>
		/// Adding goes through the static UserManager, while removal is done by the group itself.
		/// </summary>
		protected virtual void AddUserToGroup(User user, UserGroup group)
		{
			UserManager.AddUserToGroup(user, group);
		}

		/// <summary>
		/// Removes only the membership; the user remains in the project.
		/// </summary>
		protected virtual void RemoveUserFromGroup(User user, UserGroup group)
		{
			group.RemoveUser(user);
		}

		/// <summary>
		/// A new group takes the category of the first selected group. With no group selected but a
		/// category row focused, it takes that row's value, so focusing the category "Admins"
		/// creates the group in "Admins".
		/// </summary>
		private void buttonNewUserGroup_Click(object sender, ItemClickEventArgs e)
		{
			var g = CreateUserGroup();

			// Wenn in der Benutzergruppen-Liste eine Kategorie-Zeile markiert wurde, mit übernehmen
			var selectedUserGroup = selectedGroups.FirstOrDefault();
			if(selectedUserGroup != null)
			{
				g.UICategoryName = selectedUserGroup.UICategoryName;
			}
			else if(userGroupsListView.IsGroupRow(userGroupsListView.FocusedRowHandle))
			{
				// GetGroupRowValue is cast with as, so a non-string group value leaves the
				// category null.
				g.UICategoryName = userGroupsListView.GetGroupRowValue(userGroupsListView.FocusedRowHandle) as string;
			}

			// On cancel the new group is dropped without ever being stored.
			if(EditUserGroup(g) != DialogResult.OK) return;

			// Storing happens before the list reload, so the refreshed list already contains the
			// new group.
			StoreUserGroup(g);

			// Benutzergruppenliste neu laden
			fillUserGroupsList();
			UpdateUI();
		}

		private void buttonEditUserGroup_Click(object sender, ItemClickEventArgs e)
		{
			var groups = selectedGroups;
			// Edit needs exactly one selected group; zero or several selected rows make the
			// command do nothing.
			if(groups.Length != 1) return;

			var current = groups[0];
			if(EditUserGroup(current) == DialogResult.OK)
			{
				StoreUserGroup(current);
				fillUserGroupsList();
				UpdateUI();
			}
			else
			{
				// The edit dialog works on the live object, so cancelling reloads it to discard
				// any changes.
				ReloadUserGroup(current);
			}
		}

		/// <summary>
		/// Groups are deleted only when none of them has users and the user confirms. With a
		/// WaitCursor shown, the checks and deletes run one after another on the UI thread.
		/// </summary>
		private void buttonDeleteUserGroup_Click(object sender, ItemClickEventArgs e)
		{
			var groups = selectedGroups;
			if(groups.Length == 0) return;

			using(new WaitCursor(this))
			{
				// A single group that still has users blocks the whole deletion, and nothing is
				// deleted.
				if(groups.Any(HasGroupUsers))
				{
					ShowManagementMessage(new MyMessageBoxInformation
					{
						Owner = this,
						//***MLHIDE
						Caption = AppVersionInfo.AppName,
						//***gMLH
						Text = Resources.SR_UserManagementForm_CannotDeleteGroups,
						Buttons = MessageBoxButtons.OK,
						Icon = MessageBoxIcon.Warning
					});
					return;
				}

				// DefaultButton Button2 makes No the default, so pressing Enter on the prompt
				// cancels instead of deleting.
				if(ShowManagementMessage(new MyMessageBoxInformation
					{
						Owner = this,
						//***MLHIDE
						Caption = AppVersionInfo.AppName,
						//***gMLH
						Text = Resources.SR_UserManagementForm_ConfirmDeleteUserGroups,
						Buttons = MessageBoxButtons.YesNo,
						Icon = MessageBoxIcon.Question,
						DefaultButton = MessageBoxDefaultButton.Button2
					}.SetButtonText(DialogResult.Yes, Resources.SR_Delete).SetButtonText(DialogResult.No, Resources.SR_Cancel)) != DialogResult.Yes)
				{
					return;
				}

				// Each group is deleted under its own lock. An exception in one delete ends the
				// loop, so groups already deleted stay deleted and the list is not refreshed.
				foreach(var group in groups)
				{
					DeleteUserGroup(group);
				}

				fillUserGroupsList();
				UpdateUI();
			}
		}

		#endregion Group UI Commands

		#region Instance Methods

		/// <summary>
		/// Replaces the designer layout with TablePanels at runtime: one fill panel for the tab
		/// control, a rebuilt footer with the close button, and a list pane per tab. The group
		/// split panels each get their own pane.
		/// </summary>
		private void InitializeManagementLayout()
		{
			mainTablePanel = new TablePanel
			{
				Name = "mainTablePanel",
				Dock = DockStyle.Fill,
				UseSkinIndents = false,
				Padding = new Padding(12),
				Margin = Padding.Empty
			};
			// One relative column and one relative row at 100 let the tab control take all the
			// space inside the 12 px padding.
			mainTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
			mainTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100f));
			Controls.Add(mainTablePanel);
			// Controls docked at the front are laid out last. Bringing the fill panel to the front
			// lets it take only the space left by the footer and the bar docks.
			mainTablePanel.BringToFront();
			// Adding the tab control here takes it out of the form's own Controls collection,
			// since a control has only one parent.
			mainTablePanel.Controls.Add(userManagementTabControl);
			mainTablePanel.SetCell(userManagementTabControl, 0, 0);
			userManagementTabControl.Dock = DockStyle.Fill;
			userManagementTabControl.Margin = Padding.Empty;
			userManagementTabControl.TabIndex = 0;

			// The close button is taken out of the designer panel before that panel is disposed.
			// Disposing a control disposes its children, so this keeps the button alive for the
			// new footer.
			formBottomPanel1.Controls.Remove(buttonClose);
			Controls.Remove(formBottomPanel1);
			formBottomPanel1.Dispose();

			var buttonPanel = new FormBottomPanel
			{
				Name = "formBottomPanel"
			};
			Controls.Add(buttonPanel);
			// The designer's close button is reused, so its DialogResult of Cancel still closes
			// the dialog.
			DialogTableLayout.AddSingleFooter(this, buttonPanel, buttonClose, typeof(UserManagementForm));
			ConfigureManagementButton(buttonClose);
			// With no accept button, Enter does not close the dialog, which keeps Enter free for
			// the filter boxes. The close button as cancel button lets Escape close the dialog.
			AcceptButton = null;
			CancelButton = buttonClose;

			// Only the users and groups panes get a filter row. The member and configuration panes
			// show just the grid with its action button.
			CreateManagementPane(usersTabPage, usersGrid, dropDownButton1, usersFilterTextBox);
			CreateManagementPane(splitContainerControl1.Panel1, userGroupsGrid, dropDownButton4, userGroupsFilterTextBox);
			CreateManagementPane(splitContainerControl1.Panel2, userGroupMembersGrid, dropDownButton5);
			CreateManagementPane(activeDirectoryTabPage, configurationsGrid, dropDownButton3);
			// The options pane puts its button under the property grid instead of in a side
			// column.
			CreateManagementPane(optionsTabPage, propertyGrid, dropDownButton2, actionsBelow: true);
			// The groups page holds the split container directly, so it gets its own 8 px padding
			// instead of a pane's padding.
			userGroupsTabPage.Padding = new Padding(8);
			splitContainerControl1.Dock = DockStyle.Fill;
			// Neither panel is fixed, so both panes share any change in height.
			splitContainerControl1.FixedPanel = FixedPanel.None;
			splitContainerControl1.TabIndex = 0;
			// After a DPI change the minimums are rescaled but the split is not centered again, so
			// the user's splitter position is kept.
			DpiChanged += (_, _) => FitManagementSplitter(false);
		}

		/// <summary>
		/// Lays out a list with its action button. In the default case there are two columns, the
		/// content at 100 % and the button auto-sized, with an optional filter row above. With
		/// actionsBelow there is one column and the button sits in an extra row under the content.
		/// </summary>
		private static void CreateManagementPane(Control parent, Control content, SimpleButton actions, Control filter = null, bool actionsBelow = false)
		{
			// Panes directly on a tab page get 16 px padding; the panes inside the split panels
			// get 8 px.
			var panel = new TablePanel
			{
				Name = content.Name + "TablePanel",
				Dock = DockStyle.Fill,
				Padding = new Padding(parent is XtraTabPage ? 16 : 8),
				Margin = Padding.Empty,
				TabIndex = 0
			};
			panel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
			if(!actionsBelow)
			{
				// The second column is auto-sized, so the action button takes only the width it
				// needs and the content takes the rest.
				panel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
			}

			// The filter, when present, takes row 0 and pushes the content down to row 1.
			int contentRow = filter != null ? 1 : 0;
			if(filter != null)
			{
				panel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
			}

			panel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100f));
			if(actionsBelow)
			{
				panel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
			}
			parent.Controls.Add(panel);
			// Bringing the pane to the front makes it dock last, so it fills what remains of the
			// parent.
			panel.BringToFront();

			panel.Controls.Add(actions);
			// Users pane, with a filter and the button beside: contentRow 1, button at row 1,
			// column 1. Options pane, with no filter and the button below: contentRow 0, button at
			// row 1, column 0.
			panel.SetCell(actions, actionsBelow ? contentRow + 1 : contentRow, actionsBelow ? 0 : 1);
			// Docked to the top in the side column, the button sits level with the top of the grid
			// instead of stretching to its height.
			actions.Dock = actionsBelow ? DockStyle.None : DockStyle.Top;
			actions.Anchor = AnchorStyles.Left | AnchorStyles.Top;
			actions.AutoSize = true;
			actions.MinimumSize = new Size(75, 28);
			actions.MaximumSize = Size.Empty;
			actions.Margin = actionsBelow ? new Padding(0, 8, 0, 0) : new Padding(8, 0, 2, 0);
			actions.TabIndex = 1;
			actions.KeepCaptionVisible(new Size(75, 28));
			// Every dropdown button loses its image and arrow and shows only its caption, whatever
			// the designer set.
			if(actions is DropDownButton dropDownButton)
			{
				dropDownButton.ImageOptions.Image = null;
				dropDownButton.DropDownArrowStyle = DropDownArrowStyle.Hide;
			}

			if(filter != null)
			{
				panel.Controls.Add(filter);
				panel.SetCell(filter, 0, 0);
				filter.Dock = DockStyle.Fill;
				// The 8 px bottom margin separates the filter box from the grid under it.
				filter.Margin = new Padding(0, 0, 0, 8);
				filter.TabIndex = 0;
			}

			panel.Controls.Add(content);
			panel.SetCell(content, contentRow, 0);
			if(actionsBelow)
			{
				// With actionsBelow there is only one column, so the content spans just that
				// column.
				panel.SetColumnSpan(content, 1);
			}
			content.Dock = DockStyle.Fill;
			// Beside a side button, the content keeps 2 px on its right; the button has 8 px on
			// its left, so the gap between them is 10 px.
			content.Margin = actionsBelow ? Padding.Empty : new Padding(0, 0, 2, 0);
			content.TabIndex = 2;

			if(content is GridControl grid && grid.MainView is GridView gridView)
			{
				// A read-only word-wrapping memo editor combined with RowAutoHeight lets long
				// values wrap instead of being cut off.
				var memoEditor = new RepositoryItemMemoEdit { ReadOnly = true, WordWrap = true };
				grid.RepositoryItems.Add(memoEditor);

				foreach(GridColumn column in gridView.Columns)
				{
					// UICategoryName is the grouping column, and its group rows are left with the
					// default editor.
					if(column.FieldName == "UICategoryName")
					{
						continue;
					}
					column.ColumnEdit = memoEditor;
				}

				// Rows grow to fit wrapped cell text. Header captions do not wrap even though
				// header height may adapt.
				gridView.OptionsView.RowAutoHeight = true;
				gridView.OptionsView.ColumnHeaderAutoHeight = DefaultBoolean.True;
				gridView.Appearance.HeaderPanel.TextOptions.WordWrap = WordWrap.NoWrap;
			}
		}

		/// <summary>
		/// Used for the footer close button: it fills its footer cell and grows with its caption,
		/// but never gets smaller than 75 by 28.
		/// </summary>
		private static void ConfigureManagementButton(SimpleButton button)
		{
			button.Dock = DockStyle.Fill;
			button.AutoSize = true;
			button.MinimumSize = new Size(75, 28);
			button.MaximumSize = Size.Empty;
		}

		/// <summary>
		/// Example at 96 DPI: panes need 140 px each and the splitter 8 px, so at least 288 px.
		/// Below that nothing is changed. When centering with 500 px available, the distance is
		/// (500 - 8) / 2 = 246.
		/// </summary>
		private void FitManagementSplitter(bool center)
		{
			// Measured in device pixels, while the 140 and 8 are logical values scaled to the
			// current DPI, so the comparison uses the same units.
			int available = splitContainerControl1.ClientSize.Height;
			int minimumPaneHeight = LogicalToDeviceUnits(140);
			int splitterWidth = LogicalToDeviceUnits(8);
			// When the space is too small, the minimum sizes and splitter width are left as they
			// were, and so is the split.
			if(available < minimumPaneHeight * 2 + splitterWidth)
			{
				return;
			}
			splitContainerControl1.Panel1MinSize = minimumPaneHeight;
			splitContainerControl1.Panel2MinSize = minimumPaneHeight;
			splitContainerControl1.SplitterWidth = splitterWidth;
			// Only Shown passes true; the DpiChanged handler only reapplies the scaled minimums
			// and splitter width.
			if(center)
			{
				splitContainerControl1.SplitterDistance =
					(available - splitContainerControl1.SplitterWidth) / 2;
			}
		}

		#endregion Instance Methods

		#region ActiveDirectory UI Commands

		/// <summary>
		/// EditLdapConfiguration returns null on cancel, so nothing is added or stored in that
		/// case.
		/// </summary>
		private void buttonNewConfiguration_Click(object sender, ItemClickEventArgs e)
		{
			var configuration = EditLdapConfiguration(CreateLdapConfiguration());
			if(configuration == null)
				return;

			// The configuration joins its collection only after OK, so a cancelled dialog leaves
			// the stored settings unchanged.
			configuration.OwningCollection.Add(configuration);

			// The configurations belong to the project settings, so storing the settings persists
			// the new entry.
			StoreLdapSettings();

			fillConfigurationsList();
			UpdateUI();
		}

		/// <summary>
		/// Edit runs only for exactly one selected configuration and holds its lock across the
		/// dialog and the store.
		/// </summary>
		private void buttonEditConfiguration_Click(object sender, ItemClickEventArgs e)
		{
			var configurations = selectedConfigurations;
			if(configurations.Length != 1)
				return;

			// The lock covers the dialog and the store, so the configuration stays locked while it
			// is being edited.
			using(LockLdapConfiguration(configurations[0]))
			{
				// Returning inside the using still releases the lock, so a cancelled edit unlocks
				// the configuration.
				if(EditLdapConfiguration(configurations[0]) == null)
					return;

				StoreLdapSettings();

				fillConfigurationsList();
				UpdateUI();
			}
		}

		/// <summary>
		/// Cloning takes no lock. The copy goes into the original's collection under a name built
		/// from the resource format with the original name as its argument.
		/// </summary>
		private void buttonCloneConfiguration_Click(object sender, ItemClickEventArgs e)
		{
			var configurations = selectedConfigurations;
			if(configurations.Length != 1)
				return;

			var original = configurations[0];
			var clone = (UserLdapImportConfiguration) original.Clone();
			// The copy is stored immediately under the prefixed name, without an edit dialog.
			clone.Name = string.Format(Resources.SR_UserManagementForm_CopyOf, clone.Name);

			original.OwningCollection.Add(clone);
			StoreLdapSettings();
			fillConfigurationsList();
			UpdateUI();
		}

		/// <summary>
		/// Needs exactly one configuration and a confirmed prompt; the delete, store and list
		/// refresh all run under the configuration's lock.
		/// </summary>
		private void buttonDeleteConfiguration_Click(object sender, ItemClickEventArgs e)
		{
			var configurations = selectedConfigurations;
			if(configurations.Length != 1)
				return;

			if(ShowManagementMessage(new MyMessageBoxInformation
				{
					Owner = this,
					Text = Resources.SR_UserManagementForm_ConfirmDeleteConfiguration,
					//***MLHIDE
					Caption = AppVersionInfo.AppName,
					//***gMLH
					Buttons = MessageBoxButtons.YesNo,
					Icon = MessageBoxIcon.Question,
					DefaultButton = MessageBoxDefaultButton.Button2
				}.SetButtonText(DialogResult.Yes, Resources.SR_Delete).SetButtonText(DialogResult.No, Resources.SR_Cancel)) != DialogResult.Yes)
			{
				return;
			}

			using(LockLdapConfiguration(configurations[0]))
			{
				configurations[0].Delete();

				StoreLdapSettings();
				fillConfigurationsList();
			}

			// Runs after the lock is released, so the enabled state reflects the list without the
			// deleted entry.
			UpdateUI();
		}

		/// <summary>
		/// The import runs only after a confirmation whose default button is Cancel; exactly one
		/// configuration must be selected.
		/// </summary>
		private void buttonImport_Click(object sender, ItemClickEventArgs e)
		{
			var configurations = selectedConfigurations;
			if(configurations.Length != 1)
				return;

			if(ShowManagementMessage(new MyMessageBoxInformation
				{
					Owner = this,
					Text = Resources.ConfirmImportLdap,
					//***MLHIDE
					Caption = AppVersionInfo.AppName,
					//***gMLH
					Buttons = MessageBoxButtons.YesNo,
					Icon = MessageBoxIcon.Question,
					DefaultButton = MessageBoxDefaultButton.Button2
				}.SetButtonText(DialogResult.Yes, Resources.SR_Import).SetButtonText(DialogResult.No, Resources.SR_Cancel)) != DialogResult.Yes)
			{
				return;
			}

			// Whether the import succeeded or failed, the lists and caches are reloaded next,
			// since no result is returned to this method.
			RunLdapImport(configurations[0]);

			// An import can add, update and deactivate users and groups, so every list is reloaded
			// and the project caches are cleared.
			InitiallyFillLists();
			UpdateUI();
		}

		#endregion ActiveDirectory UI Commands

		#region Protected connector methods

		#region ActiveDirectory

		/// <summary>
		/// The result must have an OwningCollection, because the new-configuration command adds it
		/// there after OK.
		/// </summary>
		protected virtual UserLdapImportConfiguration CreateLdapConfiguration()
		{
			return MainHost.Current.CurrentProject.Settings.LdapImportConfigurations.FactoryNewConfiguration();
		}

		/// <summary>
		/// Returns a disposable lock; callers release it with using, which also covers an early
		/// return or an exception.
		/// </summary>
		protected virtual IDisposable LockLdapConfiguration(UserLdapImportConfiguration configuration)
		{
			return MainHost.Current.CurrentProject.LockManager.Lock(configuration);
		}

		/// <summary>
		/// Persists the whole settings object that holds the configuration collection, after any
		/// add, edit, clone or delete.
		/// </summary>
		protected virtual void StoreLdapSettings()
		{
			MainHost.Current.CurrentProject.Settings.Store();
		}

		/// <summary>
		/// Returns the dialog's SelectedObject on OK and null otherwise; the edit command only
		/// checks for null.
		/// </summary>
		protected virtual UserLdapImportConfiguration EditLdapConfiguration(UserLdapImportConfiguration configuration)
		{
			using(var f = new LdapImportConfigurationEditForm())
			{
				f.SelectedObject = configuration;
				return f.ShowDialog(this) == DialogResult.OK ? f.SelectedObject : null;
			}
		}

		/// <summary>
		/// The import runs on the worker thread and hands its result back through the captured
		/// variable. It is not cancelable, and the summary is read only when the run ends with no
		/// error and no cancellation.
		/// </summary>
		protected virtual void RunLdapImport(UserLdapImportConfiguration configuration)
		{
			// Written by the worker delegate and read only in RunWorkerCompleted, after the worker
			// has finished.
			UserLdapImportResultInfo importResult = null;
			var dialogParams = new BackgroundWorkerLongProgressGuiParameters
			{
				Worker = (s, _) => {
					var worker = (BackgroundWorkerLongProgress)s;
					var ctrl = new UserLdapImportController(MainHost.Current.CurrentProject.UserManager);
					// The worker is wrapped as a cancelable for the controller, though the
					// cancellation mode below keeps the run from being cancelled.
					importResult = ctrl.ImportFromLdap(configuration, CancelHelper.ToCancelable(worker));
				},
				RunWorkerCompleted = (_, args) => {
					// The format receives seven counts in this order: new groups, updated groups,
					// new users, updated users, user-group links made, users deactivated and users
					// unlinked from groups.
					if(args.Error == null && !args.Cancelled)
					{
						var messageAdd = string.Format(Resources.SR_UserManagementForm_ImportInfo,
							importResult.NewImportedGroupCount, importResult.UpdatedGroupCount,
							importResult.NewImportedUserCount, importResult.UpdatedUserCount,
							importResult.ConnectUsersWithGroupCount,
							importResult.DeactivateNotFoundUserCount,
							importResult.DisconnectUsersFromNonMemberGroupsCount);
						// Calls MyMessageBox directly, so this summary bypasses the
						// ShowManagementMessage hook.
						MyMessageBox.Show(new MyMessageBoxInformation
							{
								Owner = this,
								Caption = AppVersionInfo.AppName,
								Text = Resources.SR_UserManagementForm_SuccessfullyImported + Environment.NewLine +
								       Environment.NewLine + messageAdd,
								Buttons = MessageBoxButtons.OK,
								Icon = MessageBoxIcon.Information
							});
					}
					else if(args != null && !args.Cancelled && args.Error != null)
					{
						((IGuiEnvironment)MainHost.Current).NotifyAboutException(args.Error);
					}
				},
				CancellationMode = ProgressCancellationMode.NotCancelable
			};
			// The work and the completion handling come only from dialogParams; the object is
			// disposed as soon as its constructor returns.
			using (new BackgroundWorkerLongProgressGui(dialogParams))
			{
			}
		}

		#endregion ActiveDirectory

		#endregion Protected connector methods

		/// <summary>
		/// Returns true when the licensed user count is reached. Both the new-user button and the
		/// reactivation check in coreEditUser rely on this. The counts are logged on every call,
		/// even when no message box is shown.
		/// </summary>
		private bool notifyTooMuchUsers(bool showMessageBox = true)
		{
			// Null means no notify result is available yet; in that case nothing is blocked.
			var license = GetUserLicenseCounts();
			var logger = LogCentral.Current;
			logger.Info($"[User Management Form] License counts available: {license.HasValue}; in use: {license?.Item1}; max: {license?.Item2}.");
			// Unknown counts never block. Otherwise the limit counts users already in use plus the
			// active users this dialog has added since the last notify. Example: 48 in use, 2
			// added, max 50 gives 48 + 2 < 50, which is false, so the user is blocked. With 1
			// added it would pass.
			if(!(license is (int inUse, int max)) || inUse + _localUserAddCount < max)
				return false;

			// coreEditUser passes false, so it learns the result silently while deciding whether
			// reactivation is allowed.
			if(showMessageBox)
			{
				ShowManagementMessage(new MyMessageBoxInformation
				{
					Owner = this,
					Text = Resources.TooManyUsers,
					//***MLHIDE
					Caption = AppVersionInfo.AppName,
					//***gMLH
					Buttons = MessageBoxButtons.OK,
					Icon = MessageBoxIcon.Information,
					DefaultButton = MessageBoxDefaultButton.Button1
				}.SetButtonText(DialogResult.OK, Resources.OK));
			}

			return true;
		}

		/// <summary>
		/// Also called from FormClosing. The base runs first, then the server is notified only when
		/// users were created, edited or deleted here.
		/// </summary>
		protected override void FillControlsToItem()
		{
			base.FillControlsToItem();

			// Ensure server is notified about any changes made
			if(_somethingForServerChanged)
			{
				// The notify is fire-and-forget in the thread pool, so closing does not wait for
				// the server. The flag is cleared so a second call does not notify again.
				NotifyUserBackend(true);
				_somethingForServerChanged = false;
			}
		}

		private void UserManagementFormNew_Load(object sender, EventArgs e)
		{
			// Restores the saved form state through the callback, with 632 by 485 as the size the
			// layout was designed for.
			DialogTableLayout.LoadWithOriginalSize(
				this,
				typeof(UserManagementForm),
				new Size(632, 485),
				() => this.RestoreState());
			// Centering comes after the size is restored, so it uses the final size.
			CenterToParent();

			// Each filter box gets the result of its own GetFilterSettings call.
			usersFilterTextBox.RestoreState(GetFilterSettings());
			userGroupsFilterTextBox.RestoreState(GetFilterSettings());

			_currentUser = GetCurrentUser();

			// _currentUser is set before the lists are filled and before UpdateUI runs.
			InitiallyFillLists();
			FillItemToControls();
			UpdateUI();
		}

		private void UserManagementFormNew_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Form and filter states are saved before the data work below, so they are kept even
			// if that work throws.
			this.SaveState();

			usersFilterTextBox.SaveState(GetFilterSettings());
			userGroupsFilterTextBox.SaveState(GetFilterSettings());

			// Pending changes are pushed and the server notified before the data cache is
			// invalidated.
			FillControlsToItem();
			InvalidateDataCache();
		}

		private void UserManagementForm_Shown(object sender, EventArgs e)
		{
			// By the time Shown runs, the split container has its final client size, so the
			// minimums can be applied and the splitter centered.
			FitManagementSplitter(true);
			// Runs a notify when the dialog first appears. The license check above reads the
			// result of the last notify.
			NotifyUserBackend(false);
		}

		private static T[] SelectedManagementRows<T>(GridView view)
		{
			// Group rows fail IsDataRow and are dropped. OfType discards rows of other types, and
			// Distinct removes duplicates, so callers can rely on an array of unique objects that
			// may be empty.
			return view.GetSelectedRows().Where(view.IsDataRow).Select(view.GetRow).OfType<T>().Distinct().ToArray();
		}

		/// <summary>
		/// Each read builds a new collection from the current selection; UpdateUI reads all four
		/// selections every time it runs.
		/// </summary>
		private UserCollection selectedUsers
		{
			get
			{
				return new UserCollection(SelectedManagementRows<User>(usersListView));
			}
		}
		
		/// <summary>
		/// Can be empty or contain several groups; the commands check the length they need.
		/// </summary>
		private UserGroup[] selectedGroups
		{
			get
			{
				return SelectedManagementRows<UserGroup>(userGroupsListView);
			}
		}

		/// <summary>
		/// Members of the selected group that are currently selected in the member grid, with
		/// duplicates and category rows removed.
		/// </summary>
		private User[] selectedMembers
		{
			get
			{
				return SelectedManagementRows<User>(userGroupMembersListView);
			}
		}

		/// <summary>
		/// Configurations are not grouped, so every selected row is a data row.
		/// </summary>
		private UserLdapImportConfiguration[] selectedConfigurations => SelectedManagementRows<UserLdapImportConfiguration>(configurationsListView);

		/// <summary>
		/// The grid is rebound to a new array on each call, so an object changed elsewhere shows
		/// its current values after the refresh.
		/// </summary>
		private void filterUsersList(string filter)
		{
			var users = GetUsersFiltered(filter).ToArray();

			usersGrid.DataSource = users;
			usersListView.RefreshData();
		}

		private void filterUserGroupsList(string filter)
		{
			var usergroups = GetUserGroupsFiltered(filter).ToArray();

			// The member grid is emptied before the group list is replaced, so it cannot show
			// members of a group that has left the list. The call below refills it from the new
			// selection.
			userGroupMembersGrid.DataSource = null;
			userGroupsGrid.DataSource = usergroups;
			userGroupsListView.RefreshData();

			// The group rows were replaced, so the members are refilled for whatever selection
			// remains.
			fillGroupMembersList();
		}

		/// <summary>
		/// Rebuilds the user list with the text currently in the filter box.
		/// </summary>
		private void fillUserList()
		{
			filterUsersList(usersFilterTextBox.Text.Trim());
		}

		private void fillUserGroupsList()
		{
			filterUserGroupsList(userGroupsFilterTextBox.Text.Trim());
		}

		/// <summary>
		/// Runs on Load and after an import. Caches are cleared first, then users, groups (which
		/// also refill the members), configurations and the property grid.
		/// </summary>
		protected override void InitiallyFillLists()
		{
			base.InitiallyFillLists();

			ClearProjectCaches();

			fillUserList();
			fillUserGroupsList();
			fillConfigurationsList();
			propertyGrid.SelectedObject = GetUserManagementSettingsProvider();
		}

		/// <summary>
		/// Always shows every configuration; there is no filter for this grid.
		/// </summary>
		private void fillConfigurationsList()
		{
			configurationsGrid.DataSource = GetLdapConfigurations().ToArray();
			configurationsListView.RefreshData();
		}

		// Hide the filters' clear button unless filter text is entered.
		public override void UpdateUI()
		{
			base.UpdateUI();

			// IsNullOrWhiteSpace matches the Trim used when filtering: text of only spaces hides
			// the clear button just as it filters like an empty box.
			usersFilterTextBox.Properties.Buttons[0].Visible = !string.IsNullOrWhiteSpace(usersFilterTextBox.Text);
			userGroupsFilterTextBox.Properties.Buttons[0].Visible = !string.IsNullOrWhiteSpace(userGroupsFilterTextBox.Text);

			var userCount = selectedUsers.Count;
			var groupCount = selectedGroups.Length;
			var memberCount = selectedMembers.Length;
			var configurationCount = selectedConfigurations.Length;

			// Commands that open a dialog for one object need exactly one selection; delete
			// commands accept any positive count.
			buttonEditGroup.Enabled = groupCount == 1;
			buttonDeleteGroup.Enabled = groupCount > 0;
			buttonEditGroupMember.Enabled = memberCount == 1;
			buttonDeleteGroupMember.Enabled = memberCount > 0;
			// Removing members needs exactly one group as context, while deleting members needs
			// none.
			buttonRemoveUserFromGroup.Enabled = groupCount == 1 && memberCount > 0;
			buttonAddExistingUser.Enabled = groupCount == 1;
			buttonEditUser.Enabled = userCount == 1;
			buttonDeleteUser.Enabled = userCount > 0;
			// One rule covers all four configuration actions: exactly one configuration must be
			// selected.
			buttonImport.Enabled = buttonEditConfiguration.Enabled = buttonCloneConfiguration.Enabled = buttonDeleteConfiguration.Enabled = configurationCount == 1;
			// Project settings accept several users at once, so any non-empty selection enables
			// the item.
			projectSettingsToolStripMenuItem.Enabled = userCount > 0;
        }

		/// <summary>
		/// Clears the member grid first, so a selection of zero or several groups leaves it empty.
		/// </summary>
		private void fillGroupMembersList()
		{
			var userGroups = selectedGroups;

			userGroupMembersGrid.DataSource = null;
			// Members are shown only for exactly one selected group; zero or several leave the
			// grid empty.
			if(userGroups.Length == 1)
			{
				userGroupMembersGrid.DataSource = GetGroupMembers(userGroups[0]).ToArray();
			}

			userGroupMembersListView.RefreshData();
			// UpdateUI runs after the rebind so the member commands reflect the now empty or new
			// member selection.
			UpdateUI();
		}

		/// <summary>
		/// Deletes the selected members as users from the project, not just from the group;
		/// removing a membership is a separate command.
		/// </summary>
		private void buttonDeleteGroupMember_Click(object sender, ItemClickEventArgs e)
		{
			var members = selectedMembers;
			// The singular or plural confirmation text is picked from the number of selected
			// members.
			DeleteSelectedUsers(members, members.Length == 1 ? Resources.SR_UserManagementForm_ConfirmDeleteUser : Resources.SR_UserManagementForm_ConfirmDeleteUsers);
		}

		private void buttonAddExistingUser_Click(object sender, ItemClickEventArgs e)
		{
			var groups = selectedGroups;
			// The menu item is enabled only for one group, but the check is repeated because the
			// command can also be reached in other ways.
			if(groups.Length != 1) return;

			// The single selected group is wrapped in a collection for the selection dialog's
			// Initialize.
			var chosenUsers = ChooseExistingUsers(new UserGroupCollection(groups));
			if(chosenUsers == null) return;

			// Distinct stops a user chosen twice from being added twice.
			foreach(var user in chosenUsers.Distinct())
			{
				AddUserToGroup(user, groups[0]);
			}

			// Only the member grid is refreshed; the group list is left as it is.
			fillGroupMembersList();
			UpdateUI();
		}

		/// <summary>
		/// Removes group memberships only. It does not set _somethingForServerChanged and does not
		/// touch the license counter.
		/// </summary>
		private void buttonRemoveUserFromGroup_Click(object sender, ItemClickEventArgs e)
		{
			var groups = selectedGroups;
			var users = selectedMembers;

			if(groups.Length != 1 || users.Length == 0)
				return;

			if(ShowManagementMessage(new MyMessageBoxInformation
			{
				Owner = this,
				Text = Resources.SR_UserManagementForm_ConfirmRemoveUsers,
				//***MLHIDE
				Caption = AppVersionInfo.AppName,
				//***gMLH
				Buttons = MessageBoxButtons.YesNo,
				Icon = MessageBoxIcon.Question,
				DefaultButton = MessageBoxDefaultButton.Button2
			}.SetButtonText(DialogResult.Yes, Resources.SR_Remove).SetButtonText(DialogResult.No, Resources.SR_Cancel)) != DialogResult.Yes)
			{
				return;
			}

			using(new WaitCursor(this))
			{
				var removedCurrentUser = false;

				foreach(var user in users)
				{
					// Same rule as for deletion: the logged-in user is never removed from a group,
					// and the others still are.
					if(IsCurrentUser(user))
					{
						removedCurrentUser = true;
						continue;
					}

					RemoveUserFromGroup(user, groups[0]);
				}

				// fillUserGroupsList already refills the members from the surviving selection; the
				// explicit call after it repeats that from the same selection.
				fillUserGroupsList();
				fillGroupMembersList();

				// The warning comes once, after the loop, even when the logged-in user was
				// selected together with others.
				if(removedCurrentUser)
				{
					ShowCannotRemoveCurrentUser();
				}

				UpdateUI();
			}
		}

		/// <summary>
		/// Every confirmation and warning goes through this hook, except the import summary.
		/// </summary>
		protected virtual DialogResult ShowManagementMessage(MyMessageBoxInformation information)
		{
			return MyMessageBox.Show(information);
		}

		/// <summary>
		/// Returns an unsaved user; the new-user command stores it only after the dialog returns
		/// OK.
		/// </summary>
		protected virtual User CreateUser()
		{
			return MainHost.Current.CurrentProject.UserManager.CreateNewUser();
		}

		protected virtual void StoreUser(User user)
		{
			user.Store();
		}

		protected virtual void ReloadUser(User user)
		{
			user.Reload();
		}

		/// <summary>
		/// Deletion runs under the user's lock, which is released even if Delete throws.
		/// </summary>
		protected virtual void DeleteUser(User user)
		{
			using(user.Project.LockManager.Lock(user))
			{
				user.Delete();
			}
		}

		/// <summary>
		/// canActivate tells the edit form whether activating is allowed; new users always get
		/// true.
		/// </summary>
		protected virtual DialogResult EditUser(User user, bool canActivate)
		{
			using(var f = new UserEditForm { User = user, CanActivate = canActivate })
			{
				return f.ShowDialog(this);
			}
		}

		/// <summary>
		/// One dialog edits the project settings of all the selected users together; its result is
		/// ignored.
		/// </summary>
		protected virtual void EditSelectedUserSettings(UserCollection users)
		{
			using(var f = new UserProjectSettingsForm())
			{
				f.Fill(users);
				f.ShowDialog(this);
			}
		}

		// License data from the last Notify result - null if unknown.
		protected virtual (int inUse, int max)? GetUserLicenseCounts()
		{
			UserListResultModel result = UserBackendCommunicationController.NotifyResult;
			// The var patterns match any counts, so only a null result yields null. A result with
			// 48 in use and 50 max becomes (48, 50).
			return result is { InUseUserCount: var inUse, MaxUserCount: var max } ? (inUse, max) : null;
		}

		private void buttonNewUser_Click(object sender, ItemClickEventArgs e)
		{
			// The limit is checked before a user object is created, so a blocked click creates
			// nothing.
			if(notifyTooMuchUsers())
				return;

			// Only reached when the license check passed or no counts are known.
			var user = CreateUser();
			if(EditUser(user, true) != DialogResult.OK)
				return;

			// The user is stored before the flag and counter change, so a failed store leaves both
			// untouched.
			StoreUser(user);
			_somethingForServerChanged = true;
			// Only a new user saved as active takes a license slot, so an inactive new user is not
			// counted.
			if(user.IsActive)
			{
				_localUserAddCount++;
			}
			// Only the user list is refreshed; a new user belongs to no group yet.
			fillUserList();
			UpdateUI();
		}

		private void buttonEditUser_Click(object sender, ItemClickEventArgs e)
		{
			// Edit runs only for exactly one selected user, the same rule UpdateUI applies to the
			// menu item.
			var users = selectedUsers;
			if(users.Count == 1)
			{
				coreEditUser(users[0]);
			}
		}

		private void buttonEditGroupMember_Click(object sender, ItemClickEventArgs e)
		{
			var members = selectedMembers;
			if(members.Length == 1)
			{
				coreEditUser(members[0]);
			}
		}

		/// <summary>
		/// Shared by the user grid and the member grid. On OK it stores the user and updates the
		/// license counter from the change in IsActive; on cancel it reloads the user.
		/// </summary>
		private void coreEditUser(User user)
		{
			bool wasActive = user.IsActive;
			// An active user may always stay active. An inactive user may be reactivated only
			// while capacity remains, and this check shows no message box.
			bool canActivateReEnable = user.IsActive || !notifyTooMuchUsers(false);

			if(EditUser(user, canActivateReEnable) == DialogResult.OK)
			{
				StoreUser(user);
				_somethingForServerChanged = true;
				// Only an actual change of the active state moves the counter. Activating adds 1
				// and deactivating subtracts 1, so repeatedly saving an unchanged user has no
				// effect.
				if(wasActive != user.IsActive)
				{
					_localUserAddCount += user.IsActive ? 1 : -1;
				}
				// Both grids are refreshed because the same user may appear in the user list and
				// the member list.
				fillUserList();
				fillGroupMembersList();
				UpdateUI();
			}
			else
			{
				// Same as for groups: the user is reloaded to undo edits made in a cancelled
				// dialog.
				ReloadUser(user);
			}
		}

		/// <summary>
		/// Always uses the plural confirmation text, whatever the number of selected users.
		/// </summary>
		private void buttonDeleteUser_Click(object sender, ItemClickEventArgs e)
		{
			DeleteSelectedUsers(selectedUsers.ToArray(), Resources.SR_UserManagementForm_ConfirmDeleteUsers);
		}

		/// <summary>
		/// Shared by both delete commands. After one confirmation it deletes every selected user
		/// except the logged-in one, lowering the license counter for each deleted active user.
		/// </summary>
		private void DeleteSelectedUsers(User[] users, string confirmation)
		{
			if(users.Length == 0)
				return;

			if(ShowManagementMessage(new MyMessageBoxInformation
				{
					Owner = this,
					Text = confirmation,
					//***MLHIDE
					Caption = AppVersionInfo.AppName,
					//***gMLH
					Buttons = MessageBoxButtons.YesNo,
					Icon = MessageBoxIcon.Question,
					DefaultButton = MessageBoxDefaultButton.Button2
				}.SetButtonText(DialogResult.Yes, Resources.SR_Delete).SetButtonText(DialogResult.No, Resources.SR_Cancel)) != DialogResult.Yes)
			{
				return;
			}

			var removedCurrentUser = false;

			foreach(var user in users)
			{
				// The logged-in user is skipped rather than aborting the loop, so all other
				// selected users are still deleted. A single warning follows after the loop.
				if(IsCurrentUser(user))
				{
					removedCurrentUser = true;
					continue;
				}

				// Wenn der Nutzer aktiv war (und es zählt), abziehen bei Löschung
				var wasActive = user.IsActive;
				// The flag is set only after a successful delete, so a user whose delete throws is
				// not counted.
				DeleteUser(user);
				_somethingForServerChanged = true;
				if(wasActive)
				{
					_localUserAddCount--;
				}
			}

			// Both grids are refreshed because deleted users may also appear in the member list.
			fillUserList();
			fillGroupMembersList();

			if(removedCurrentUser)
			{
				ShowCannotRemoveCurrentUser();
			}

			UpdateUI();
		}

		private bool IsCurrentUser(User user)
		{
			// Identity is the SamName compared case-insensitively, not the object reference. A
			// reloaded or differently cased copy of the logged-in user therefore still matches.
			return string.Equals(_currentUser.SamName, user.SamName, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Shared by delete and remove-from-group, so both show the same warning.
		/// </summary>
		private void ShowCannotRemoveCurrentUser()
		{
			ShowManagementMessage(new MyMessageBoxInformation
			{
				Owner = this,
				//***MLHIDE
				Caption = AppVersionInfo.AppName,
				//***gMLH
				Text = Resources.SR_UserManagementForm_CannotRemoveMyself,
				Buttons = MessageBoxButtons.OK,
				Icon = MessageBoxIcon.Warning
			});
		}

		private void projectSettingsToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			var users = selectedUsers;

			// Guards the call in case the command runs without a selected user.
			if(users.Count > 0)
			{
				EditSelectedUserSettings(users);
			}
		}
	}
}
