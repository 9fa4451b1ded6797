/*
 * A WinForms user control that shows one permittable object's permissions in a grouped, read-only
 * DevExpress grid and offers add, edit, delete, copy, paste, member listing and removal of child
 * permissions through a drop-down menu. A caller binds an object with Initialize, but loading
 * waits until the control has a handle and is visible; fillPermissions then wraps the object's
 * cumulated effective permissions into rows and rebinds the grid. UpdateUI recomputes each menu
 * item's Enabled state from the flags and the selection, and every click handler calls it again
 * and returns if its item is disabled. Changes run inside a scope from
 * BeginObjectPermissionOperation, which disables editing and blocks rebinding until it is
 * disposed. Data access, dialogs and clipboard go through protected virtual methods that a
 * subclass can replace.
 */
using DevExpress.Data;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomGrid;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Main;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Main.UserManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SybeNix.Main.Clipboard;
using ExtendedControlsLibrary.Specialized.MessageBox;

namespace SybeNix.Main.Permissions
{
  public class ObjectPermissionsControl : ExtendedUserControlBase
  {
    /// <summary>
    /// The bound object; rows whose permission ObjectID differs from its ID are inherited and are
    /// drawn gray and never deleted here.
    /// </summary>
    private IPermittableObject _elementToEdit;
    /// <summary>
    /// Set true only at the end of a successful fillPermissions and reset by Initialize, so the
    /// next Load or visible change reloads; while false the grid and all editing items are
    /// disabled.
    /// </summary>
    private bool _initialized;
    /// <summary>
    /// True while fillPermissions swaps the data source; UpdateUI returns early so selection events
    /// raised by the rebind don't read a half-bound grid.
    /// </summary>
    private bool _bindingPermissions;
    /// <summary>
    /// True between BeginObjectPermissionOperation and the Dispose of its scope; Initialize throws
    /// while it is set.
    /// </summary>
    private bool _permissionOperationInProgress;
    private bool _allowNew;
    private bool _allowEdit;
    private IContainer components;
    private DevExpress.Utils.Layout.TablePanel objectPermissionsTablePanel;
    private MyGridControl permissionGroupsGridControl;
    private MyGridView permissionGroupsGridView;
    private GridColumn categoryGridColumn;
    private GridColumn gridColumn7;
    private GridColumn entailGridColumn;
    private GridColumn gridColumn1;
    private RepositoryItemCheckEdit repositoryItemCheckEdit1;
    private PopupMenu newPopupMenu;
    private BarManager barManager;
    private BarDockControl barDockControlTop;
    private BarDockControl barDockControlBottom;
    private BarDockControl barDockControlLeft;
    private BarDockControl barDockControlRight;
    private ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton buttonOptions;
    private BarButtonItem buttonNew;
    private BarButtonItem buttonEdit;
    private BarButtonItem buttonDelete;
    private BarButtonItem buttonCopy;
    private BarButtonItem buttonPaste;
    private BarButtonItem buttonMembers;
    private BarButtonItem buttonRemoveChildPermissions;
    private GridColumn gridColumn2;

    /// <summary>
    /// Gates New and Paste; at run time the setter refreshes the menu at once, while in the
    /// designer only the field is stored.
    /// </summary>
    public bool AllowNew
    {
      get => _allowNew;
      set
      {
        _allowNew = value;
        if (DesignModeHelper.IsDesignMode)
          return;
        UpdateUI();
      }
    }

    /// <summary>
    /// Gates Edit, Delete and Remove child permissions; Members and Copy stay available without it.
    /// </summary>
    public bool AllowEdit
    {
      get => _allowEdit;
      set
      {
        _allowEdit = value;
        if (DesignModeHelper.IsDesignMode)
          return;
        UpdateUI();
      }
    }

    /// <summary>
    /// False when no object is bound, since a null AllowEntail does not compare equal to true.
    /// </summary>
    private bool allowEntail => _elementToEdit?.AllowEntail == true;

    /// <summary>
    /// Raised at most once per add, paste or inherited-edit action, just before the first
    /// permission is stored; a subscriber also enables New and Paste when the bound object is
    /// empty.
    /// </summary>
    public event EventHandler BeforeAdd;

    private void onBeforeAdd(EventArgs args) => BeforeAdd?.Invoke((object) this, args);

    /// <summary>
    /// OfType drops handles that yield no wrapper, such as group rows in the grouped view, so the
    /// result can be shorter than the selection count.
    /// </summary>
    private ObjectPermissionWrapper[] SelectedObjectPermissionRows()
    {
      return permissionGroupsGridView.GetSelectedRows()
        .Select((int row) => permissionGroupsGridView.GetRow(row))
        .OfType<ObjectPermissionWrapper>().ToArray();
    }

    public override void UpdateUI()
    {
      base.UpdateUI();
      // Skipped during rebinding and before InitializeComponent has created the view.
      if (_bindingPermissions || permissionGroupsGridView == null)
        return;
      permissionGroupsGridControl.Enabled = _initialized;
      bool contentEditingAvailable = _initialized && !_permissionOperationInProgress;
      ObjectPermissionWrapper[] selectedRows = SelectedObjectPermissionRows();
      // Example: bound object IsEmpty true and no BeforeAdd subscriber gives false, which disables
      // both New and Paste.
      bool newPermissionAvailable = contentEditingAvailable && AllowNew && (_elementToEdit?.IsEmpty == false || BeforeAdd != null);
      buttonEdit.Enabled = contentEditingAvailable && AllowEdit && selectedRows.Length == 1;
      // The Any lambda dereferences the bound object, but it is reached only when _initialized is
      // true, which needs a bound object; selecting only inherited rows leaves Delete disabled.
      buttonDelete.Enabled = contentEditingAvailable && AllowEdit && ((IEnumerable<ObjectPermissionWrapper>) selectedRows).Any(row => row.Permission.ObjectID == _elementToEdit.ID);
      buttonMembers.Enabled = contentEditingAvailable && selectedRows.Length == 1;
      buttonNew.Enabled = newPermissionAvailable;
      buttonCopy.Enabled = contentEditingAvailable && selectedRows.Length != 0;
      // Queries the clipboard on every refresh, so Paste follows clipboard contents each time the
      // menu opens.
      buttonPaste.Enabled = newPermissionAvailable && HasObjectPermissionsClipboard();
      buttonRemoveChildPermissions.Enabled = contentEditingAvailable && AllowEdit && allowEntail && _elementToEdit?.IsEmpty == false;
      buttonOptions.Enabled = contentEditingAvailable;
    }

    /// <summary>
    /// Designer components must exist before the markers and the table layout, which configure and
    /// re-parent them.
    /// </summary>
    public ObjectPermissionsControl()
    {
      InitializeComponent();
      InitializeObjectPermissionMarkers();
      InitializeObjectPermissionsLayout();
    }

    /// <summary>
    /// Loading is deferred when the control has no handle or is hidden; Load or VisibleChanged then
    /// call EnsureObjectPermissionsLoaded. The finally block refreshes the menu either way, so a
    /// deferred bind leaves the grid disabled.
    /// </summary>
    public void Initialize(IPermittableObject permittableObject)
    {
      ArgumentNullException.ThrowIfNull(permittableObject, nameof (permittableObject));
      if (_permissionOperationInProgress)
        throw new InvalidOperationException("Cannot rebind object permissions during an active operation.");
      _elementToEdit = permittableObject;
      _initialized = false;
      try
      {
        if (!this.IsHandleCreated || !this.Visible)
          return;
        EnsureObjectPermissionsLoaded();
      }
      finally
      {
        UpdateUI();
      }
    }

    /// <summary>
    /// A user group may appear at most once; the check runs against the currently bound rows,
    /// inherited ones included.
    /// </summary>
    private bool canAddPermission(ObjectPermission permission)
    {
      return _permissionRows.All((ObjectPermissionWrapper row) => row.Permission.UserGroupID != permission.UserGroupID);
    }

    /// <summary>
    /// The flag is raised and the menu refreshed before any dialog opens, so items stay disabled
    /// while it is shown; callers dispose the result with using.
    /// </summary>
    private IDisposable BeginObjectPermissionOperation()
    {
      _permissionOperationInProgress = true;
      UpdateUI();
      return new ObjectPermissionOperation(this);
    }

    /// <summary>
    /// Dispose clears the flag even when the owner is already disposed, but refreshes the menu only
    /// for a live owner.
    /// </summary>
    private sealed class ObjectPermissionOperation : IDisposable
    {
      private ObjectPermissionsControl _owner;

      public ObjectPermissionOperation(ObjectPermissionsControl owner) => _owner = owner;

      public void Dispose()
      {
        _owner._permissionOperationInProgress = false;
        if (_owner.IsDisposed)
          return;
        _owner.UpdateUI();
      }
    }

    /// <summary>
    /// Runs outside an operation scope, since only the clipboard changes; selected inherited rows
    /// are copied too.
    /// </summary>
    private void buttonCopy_ItemClick(object sender, ItemClickEventArgs e)
    {
      UpdateUI();
      if (!buttonCopy.Enabled)
        return;
      using (new WaitCursor(this))
      {
        ObjectPermissionCollection items = new ObjectPermissionCollection();
        items.AddRange(SelectedObjectPermissionRows().Select(row => row.Permission));
        using (new WaitCursor(this, WaitCursorOption.ShortSleep))
          WriteObjectPermissionsClipboard(items);
        UpdateUI();
      }
    }

    /// <summary>
    /// Each accepted item becomes a new permission on the bound object; null, empty and
    /// duplicate-group items are counted as skipped.
    /// </summary>
    private void buttonPaste_ItemClick(object sender, ItemClickEventArgs e)
    {
      UpdateUI();
      if (!buttonPaste.Enabled)
        return;
      using (BeginObjectPermissionOperation())
      {
        // A false return from the clipboard read ends the paste without any message.
        if (!ReadObjectPermissionsClipboard(out ObjectPermissionCollection items, out bool isCopy))
          return;
        if (items == null || items.Count <= 0 || !items.ContainsNonNullElements)
        {
          ShowObjectPermissionMessage(new MyMessageBoxInformation()
          {
            Owner = this,
            Text = Properties.Resources.SR_TestUnitTreeContextMenuStrip_pasteElement_NotFound,
            Caption = AppVersionInfo.AppName,
            Buttons = MessageBoxButtons.OK,
            Icon = MessageBoxIcon.Warning
          });
          return;
        }
        if (!isCopy)
          throw new IndexOutOfRangeException("Only copy is supported.");
        // Clearing the selection first means the later rebinds start from an empty selection.
        permissionGroupsGridView.ClearSelection();
        bool beforeAddRaised = false;
        int pastedCount = 0;
        int skippedCount = 0;
        foreach (ObjectPermission source in items)
        {
          if (!DBObjectBase.IsNullOrEmpty(source) && canAddPermission(source))
          {
            // BeforeAdd fires only once per paste, and only if at least one item is accepted.
            if (!beforeAddRaised)
            {
              onBeforeAdd(EventArgs.Empty);
              beforeAddRaised = true;
            }
            ObjectPermission permission = (ObjectPermission) source.Clone();
            // Resetting both IDs makes Store create a new record instead of overwriting the source
            // permission.
            permission.ResetID();
            permission.ResetUniqueID();
            permission.Object = _elementToEdit;
            StoreObjectPermission(permission);
            // Rebinding after each store puts the new row into the list that canAddPermission
            // checks, so two clipboard items for the same group store only the first.
            fillPermissions();
            pastedCount++;
          }
          else
            skippedCount++;
        }
        UpdateUI();
        // Example: three items with one duplicate gives pasted 2, skipped 1 and the second
        // message; all three skipped gives the first; nothing skipped shows no message.
        string message = skippedCount > 0
          ? (pastedCount == 0 ? Properties.Resources.SR_ObjectPermissionsControl_PastResult01 : Properties.Resources.SR_ObjectPermissionsControl_PastResult02)
          : null;
        if (string.IsNullOrEmpty(message))
          return;
        ShowObjectPermissionMessage(new MyMessageBoxInformation()
        {
          Owner = this,
          Text = message,
          Caption = AppVersionInfo.AppName,
          Buttons = MessageBoxButtons.OK,
          Icon = MessageBoxIcon.Information
        });
      }
    }

    /// <summary>
    /// Refreshes item states right before the menu opens, because clipboard contents can change
    /// while the control is idle.
    /// </summary>
    private void newPopupMenu_BeforePopup(object sender, CancelEventArgs e) => UpdateUI();

    /// <summary>
    /// Confirmation defaults to No; only permissions owned by the bound object are deleted, and
    /// selected inherited rows are passed over.
    /// </summary>
    private void buttonDelete_ItemClick(object sender, ItemClickEventArgs e)
    {
      UpdateUI();
      if (!buttonDelete.Enabled)
        return;
      using (BeginObjectPermissionOperation())
      {
        if (ShowObjectPermissionMessage(
          new MyMessageBoxInformation()
          {
            Owner = this,
            Text = Properties.Resources.SR_ObjectPermissionsControl_buttonDeletePermissionClick_SelectedPermissionPleaseNoteThatInheritedPermissionsWillNotBeDeleted,
            Caption = AppVersionInfo.AppName,
            Buttons = MessageBoxButtons.YesNo,
            Icon = MessageBoxIcon.Question,
            DefaultButton = MessageBoxDefaultButton.Button2
          }.SetButtonText(DialogResult.Yes, Properties.Resources.SR_Delete).SetButtonText(DialogResult.No, Properties.Resources.SR_Cancel)) != DialogResult.Yes)
          return;
        foreach (ObjectPermissionWrapper selectedRow in SelectedObjectPermissionRows())
        {
          ObjectPermission permission = selectedRow.Permission;
          if (permission.ObjectID == _elementToEdit.ID)
            DeleteObjectPermission(permission);
        }
        // One rebind after all deletions rather than one per row.
        fillPermissions();
        UpdateUI();
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Read-only, multi-select grid grouped by the Category column (GroupCount 1 with the sort on
    /// categoryGridColumn); the Image column shows the check edit as an icon, and the seven menu
    /// items are linked into newPopupMenu, which buttonOptions opens. Load and VisibleChanged drive
    /// deferred loading.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (ObjectPermissionsControl));
      permissionGroupsGridControl = new MyGridControl();
      permissionGroupsGridView = new MyGridView();
      categoryGridColumn = new GridColumn();
      gridColumn1 = new GridColumn();
      repositoryItemCheckEdit1 = new RepositoryItemCheckEdit();
      gridColumn7 = new GridColumn();
      gridColumn2 = new GridColumn();
      entailGridColumn = new GridColumn();
      newPopupMenu = new PopupMenu(components);
      buttonNew = new BarButtonItem();
      buttonEdit = new BarButtonItem();
      buttonDelete = new BarButtonItem();
      buttonCopy = new BarButtonItem();
      buttonPaste = new BarButtonItem();
      buttonMembers = new BarButtonItem();
      buttonRemoveChildPermissions = new BarButtonItem();
      barManager = new BarManager(components);
      barDockControlTop = new BarDockControl();
      barDockControlBottom = new BarDockControl();
      barDockControlLeft = new BarDockControl();
      barDockControlRight = new BarDockControl();
      buttonOptions = new ExtendedControlsLibrary.Skinning.CustomDropDownButton.MyDropDownButton();
      ((System.ComponentModel.ISupportInitialize) permissionGroupsGridControl).BeginInit();
      ((System.ComponentModel.ISupportInitialize) permissionGroupsGridView).BeginInit();
      ((System.ComponentModel.ISupportInitialize) repositoryItemCheckEdit1).BeginInit();
      ((System.ComponentModel.ISupportInitialize) newPopupMenu).BeginInit();
      ((System.ComponentModel.ISupportInitialize) barManager).BeginInit();
      this.SuspendLayout();
      resources.ApplyResources(permissionGroupsGridControl, "permissionGroupsGridControl");
      permissionGroupsGridControl.MainView = (BaseView) permissionGroupsGridView;
      permissionGroupsGridControl.Name = "permissionGroupsGridControl";
      permissionGroupsGridControl.RepositoryItems.AddRange(new RepositoryItem[1]
      {
        (RepositoryItem) repositoryItemCheckEdit1
      });
      permissionGroupsGridControl.ViewCollection.AddRange(new BaseView[1]
      {
        (BaseView) permissionGroupsGridView
      });
      permissionGroupsGridView.Columns.AddRange(new GridColumn[5]
      {
        categoryGridColumn,
        gridColumn1,
        gridColumn7,
        gridColumn2,
        entailGridColumn
      });
      resources.ApplyResources(permissionGroupsGridView, "permissionGroupsGridView");
      permissionGroupsGridView.FocusRectStyle = DrawFocusRectStyle.CellFocus;
      permissionGroupsGridView.GridControl = permissionGroupsGridControl;
      permissionGroupsGridView.GroupCount = 1;
      permissionGroupsGridView.Name = "permissionGroupsGridView";
      permissionGroupsGridView.OptionsBehavior.AllowIncrementalSearch = true;
      permissionGroupsGridView.OptionsBehavior.AutoExpandAllGroups = true;
      permissionGroupsGridView.OptionsBehavior.Editable = false;
      permissionGroupsGridView.OptionsCustomization.AllowFilter = false;
      permissionGroupsGridView.OptionsCustomization.AllowGroup = false;
      permissionGroupsGridView.OptionsDetail.EnableMasterViewMode = false;
      permissionGroupsGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
      permissionGroupsGridView.OptionsSelection.MultiSelect = true;
      permissionGroupsGridView.OptionsView.GroupFooterShowMode = GroupFooterShowMode.Hidden;
      permissionGroupsGridView.OptionsView.ShowGroupPanel = false;
      permissionGroupsGridView.OptionsView.ShowIndicator = false;
      permissionGroupsGridView.SortInfo.AddRange(new GridColumnSortInfo[1]
      {
        new GridColumnSortInfo(categoryGridColumn, ColumnSortOrder.Ascending)
      });
      permissionGroupsGridView.RowCellStyle += new RowCellStyleEventHandler(permissionGroupsListView_RowCellStyle);
      permissionGroupsGridView.SelectionChanged += new SelectionChangedEventHandler(permissionGroupsListView_SelectionChanged);
      permissionGroupsGridView.FocusedRowChanged += new FocusedRowChangedEventHandler(permissionGroupsListView_FocusedRowChanged);
      permissionGroupsGridView.DoubleClick += new EventHandler(permissionGroupsListView_DoubleClick);
      resources.ApplyResources(categoryGridColumn, "categoryGridColumn");
      categoryGridColumn.FieldName = "Category";
      categoryGridColumn.Name = "categoryGridColumn";
      resources.ApplyResources(gridColumn1, "gridColumn1");
      gridColumn1.ColumnEdit = (RepositoryItem) repositoryItemCheckEdit1;
      gridColumn1.FieldName = "Image";
      gridColumn1.MaxWidth = 20;
      gridColumn1.Name = "gridColumn1";
      gridColumn1.OptionsColumn.FixedWidth = true;
      gridColumn1.OptionsColumn.ReadOnly = true;
      gridColumn1.OptionsColumn.ShowCaption = false;
      resources.ApplyResources(repositoryItemCheckEdit1, "repositoryItemCheckEdit1");
      repositoryItemCheckEdit1.CheckStyle = CheckStyles.Style16;
      repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
      resources.ApplyResources(gridColumn7, "gridColumn7");
      gridColumn7.FieldName = "Name";
      gridColumn7.Name = "gridColumn7";
      resources.ApplyResources(gridColumn2, "gridColumn2");
      gridColumn2.FieldName = "GrantedPermissions";
      gridColumn2.Name = "gridColumn2";
      entailGridColumn.AppearanceCell.Options.UseTextOptions = true;
      entailGridColumn.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      entailGridColumn.AppearanceHeader.Options.UseTextOptions = true;
      entailGridColumn.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      resources.ApplyResources(entailGridColumn, "entailGridColumn");
      entailGridColumn.FieldName = "Entail";
      entailGridColumn.MaxWidth = 75;
      entailGridColumn.MinWidth = 75;
      entailGridColumn.Name = "entailGridColumn";
      entailGridColumn.OptionsColumn.FixedWidth = true;
      newPopupMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[7]
      {
        new LinkPersistInfo(buttonNew),
        new LinkPersistInfo(buttonEdit),
        new LinkPersistInfo(buttonDelete),
        new LinkPersistInfo(buttonCopy, true),
        new LinkPersistInfo(buttonPaste),
        new LinkPersistInfo(buttonMembers, true),
        new LinkPersistInfo(buttonRemoveChildPermissions, true)
      });
      newPopupMenu.Manager = barManager;
      newPopupMenu.Name = "newPopupMenu";
      newPopupMenu.BeforePopup += new CancelEventHandler(newPopupMenu_BeforePopup);
      resources.ApplyResources(buttonNew, "buttonNew");
      buttonNew.Id = 1;
      buttonNew.Name = "buttonNew";
      buttonNew.ItemClick += new ItemClickEventHandler(buttonNew_ItemClick);
      resources.ApplyResources(buttonEdit, "buttonEdit");
      buttonEdit.Id = 2;
      buttonEdit.Name = "buttonEdit";
      buttonEdit.ItemClick += new ItemClickEventHandler(buttonEdit_ItemClick);
      resources.ApplyResources(buttonDelete, "buttonDelete");
      buttonDelete.Id = 3;
      buttonDelete.Name = "buttonDelete";
      buttonDelete.ItemClick += new ItemClickEventHandler(buttonDelete_ItemClick);
      resources.ApplyResources(buttonCopy, "buttonCopy");
      buttonCopy.Id = 4;
      buttonCopy.Name = "buttonCopy";
      buttonCopy.ItemClick += new ItemClickEventHandler(buttonCopy_ItemClick);
      resources.ApplyResources(buttonPaste, "buttonPaste");
      buttonPaste.Id = 5;
      buttonPaste.Name = "buttonPaste";
      buttonPaste.ItemClick += new ItemClickEventHandler(buttonPaste_ItemClick);
      resources.ApplyResources(buttonMembers, "buttonMembers");
      buttonMembers.Id = 6;
      buttonMembers.Name = "buttonMembers";
      buttonMembers.ItemClick += new ItemClickEventHandler(buttonMembers_ItemClick);
      resources.ApplyResources(buttonRemoveChildPermissions, "buttonRemoveChildPermissions");
      buttonRemoveChildPermissions.Id = 7;
      buttonRemoveChildPermissions.Name = "buttonRemoveChildPermissions";
      buttonRemoveChildPermissions.ItemClick += new ItemClickEventHandler(buttonRemoveChildPermissions_ItemClick);
      barManager.DockControls.Add(barDockControlTop);
      barManager.DockControls.Add(barDockControlBottom);
      barManager.DockControls.Add(barDockControlLeft);
      barManager.DockControls.Add(barDockControlRight);
      barManager.Form = this;
      barManager.Items.AddRange(new BarItem[7]
      {
        buttonNew,
        buttonEdit,
        buttonDelete,
        buttonCopy,
        buttonPaste,
        buttonMembers,
        buttonRemoveChildPermissions
      });
      barManager.MaxItemId = 8;
      barDockControlTop.CausesValidation = false;
      resources.ApplyResources(barDockControlTop, "barDockControlTop");
      barDockControlBottom.CausesValidation = false;
      resources.ApplyResources(barDockControlBottom, "barDockControlBottom");
      barDockControlLeft.CausesValidation = false;
      resources.ApplyResources(barDockControlLeft, "barDockControlLeft");
      barDockControlRight.CausesValidation = false;
      resources.ApplyResources(barDockControlRight, "barDockControlRight");
      resources.ApplyResources(buttonOptions, "buttonOptions");
      buttonOptions.Appearance.Font = (System.Drawing.Font) resources.GetObject("buttonOptions.Appearance.Font");
      buttonOptions.Appearance.Options.UseFont = true;
      buttonOptions.DropDownArrowStyle = DropDownArrowStyle.Default;
      buttonOptions.DropDownControl = (IDXDropDownControl) newPopupMenu;
      buttonOptions.ImageOptions.Image = (Image) null;
      buttonOptions.ImageLocation = ImageLocation.MiddleLeft;
      buttonOptions.MenuManager = (IDXMenuManager) barManager;
      buttonOptions.Name = "buttonOptions";
      this.Appearance.BackColor = (System.Drawing.Color) resources.GetObject("ObjectPermissionsControl.Appearance.BackColor");
      this.Appearance.Font = (System.Drawing.Font) resources.GetObject("ObjectPermissionsControl.Appearance.Font");
      this.Appearance.Options.UseBackColor = true;
      this.Appearance.Options.UseFont = true;
      this.AutoScaleDimensions = new SizeF(7f, 17f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(buttonOptions);
      this.Controls.Add(permissionGroupsGridControl);
      this.Controls.Add(barDockControlLeft);
      this.Controls.Add(barDockControlRight);
      this.Controls.Add(barDockControlBottom);
      this.Controls.Add(barDockControlTop);
      this.Name = nameof (ObjectPermissionsControl);
      resources.ApplyResources(this, "$this");
      this.Load += new EventHandler(objectPermissionsControl_Load);
      this.VisibleChanged += new EventHandler(pagePermissionsEditUserControl_VisibleChanged);
      ((System.ComponentModel.ISupportInitialize) permissionGroupsGridControl).EndInit();
      ((System.ComponentModel.ISupportInitialize) permissionGroupsGridView).EndInit();
      ((System.ComponentModel.ISupportInitialize) repositoryItemCheckEdit1).EndInit();
      ((System.ComponentModel.ISupportInitialize) newPopupMenu).EndInit();
      ((System.ComponentModel.ISupportInitialize) barManager).EndInit();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Builds a single-column table panel with a stretching first row for the grid and an
    /// auto-sized second row for the options button, then adapts columns and rows for wrapped text
    /// and DPI scaling.
    /// </summary>
    private void InitializeObjectPermissionsLayout()
    {
      this.Padding = Padding.Empty;
      ObjectPermissionsControl objectPermissionsControl = this;
      DevExpress.Utils.Layout.TablePanel tablePanel1 = new DevExpress.Utils.Layout.TablePanel();
      tablePanel1.Name = "objectPermissionsTablePanel";
      tablePanel1.Dock = DockStyle.Fill;
      tablePanel1.UseSkinIndents = false;
      tablePanel1.Padding = Padding.Empty;
      DevExpress.Utils.Layout.TablePanel tablePanel2 = tablePanel1;
      objectPermissionsControl.objectPermissionsTablePanel = tablePanel1;
      DevExpress.Utils.Layout.TablePanel tablePanel3 = tablePanel2;
      tablePanel3.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
      tablePanel3.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 100f));
      tablePanel3.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
      this.Controls.Add((Control) tablePanel3);
      new HostedContentPadding(this, tablePanel3, 12);
      DialogTableLayout.AddCell(tablePanel3, (Control) permissionGroupsGridControl, 0, 0, new Padding(0, 0, 0, 8));
      DialogTableLayout.AddCell(tablePanel3, (Control) buttonOptions, 1, 0, Padding.Empty);
      buttonOptions.Dock = DockStyle.None;
      buttonOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left;
      buttonOptions.AutoSize = true;
      // The button keeps at least 75 by 28 logical units even when its content would be smaller.
      DialogTableLayout.KeepLogicalButtonMinimum(buttonOptions, new Size(75, 28));
      buttonOptions.TabStop = true;
      // One word-wrapping memo editor is shared by the Name and GrantedPermissions columns; with
      // RowAutoHeight, long text makes rows taller instead of cutting it off.
      RepositoryItemMemoEdit itemMemoEdit = new RepositoryItemMemoEdit()
      {
        WordWrap = true
      };
      permissionGroupsGridControl.RepositoryItems.Add((RepositoryItem) itemMemoEdit);
      gridColumn7.ColumnEdit = (RepositoryItem) (gridColumn2.ColumnEdit = (RepositoryItem) itemMemoEdit);
      permissionGroupsGridView.OptionsView.RowAutoHeight = true;
      permissionGroupsGridView.OptionsView.ColumnHeaderAutoHeight = DevExpress.Utils.DefaultBoolean.True;
      permissionGroupsGridView.OptionsView.ColumnAutoWidth = true;
      permissionGroupsGridView.OptionsNavigation.UseTabKey = false;
      foreach (GridColumn gridColumn in new GridColumn[3]
      {
        gridColumn7,
        gridColumn2,
        entailGridColumn
      })
      {
        gridColumn.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
        gridColumn.AppearanceHeader.Options.UseTextOptions = true;
      }
      // The fixed width set by the designer is lifted here; UpdateObjectPermissionsMetrics then
      // sets a measured minimum and removes the maximum.
      entailGridColumn.OptionsColumn.FixedWidth = false;
      // Font and DPI changes recompute all metrics; plain resizes only queue the minimum-size
      // update.
      this.HandleCreated += (EventHandler) ((_, __) => UpdateObjectPermissionsMetrics());
      this.DpiChangedAfterParent += (EventHandler) ((_, __) => UpdateObjectPermissionsMetrics());
      this.SizeChanged += (EventHandler) ((_, __) => QueueObjectPermissionsLayout());
      buttonOptions.SizeChanged += (EventHandler) ((_, __) => QueueObjectPermissionsLayout());
      UpdateObjectPermissionsMetrics();
    }

    /// <summary>
    /// The null check ignores calls that arrive before the layout panel exists.
    /// </summary>
    private void UpdateObjectPermissionsMetrics()
    {
      if (objectPermissionsTablePanel == null)
        return;
      permissionGroupsGridControl.Font = this.Font;
      foreach (DevExpress.Utils.AppearanceObject appearanceObject in new DevExpress.Utils.AppearanceObject[3]
      {
        permissionGroupsGridView.Appearance.Row,
        permissionGroupsGridView.Appearance.HeaderPanel,
        permissionGroupsGridView.Appearance.GroupRow
      })
      {
        appearanceObject.Font = this.Font;
        appearanceObject.Options.UseFont = true;
      }
      // Example at 96 DPI with a 17-pixel font: max(26, 17 + 8) = 26 pixels.
      permissionGroupsGridView.RowHeight = Math.Max(this.LogicalToDeviceUnits(26), this.Font.Height + this.LogicalToDeviceUnits(8));
      permissionGroupsGridView.GroupRowHeight = Math.Max(this.LogicalToDeviceUnits(28), this.Font.Height + this.LogicalToDeviceUnits(10));
      // -1 lets the grid compute the header height, which ColumnHeaderAutoHeight needs.
      permissionGroupsGridView.ColumnPanelRowHeight = -1;
      buttonOptions.Font = this.Font;
      buttonOptions.Padding = new Padding(this.LogicalToDeviceUnits(12), this.LogicalToDeviceUnits(4), this.LogicalToDeviceUnits(12), this.LogicalToDeviceUnits(4));
      foreach (BarButtonItem barButtonItem in new BarButtonItem[7]
      {
        buttonNew,
        buttonEdit,
        buttonDelete,
        buttonCopy,
        buttonPaste,
        buttonMembers,
        buttonRemoveChildPermissions
      })
      {
        barButtonItem.ItemAppearance.Normal.Font = this.Font;
        barButtonItem.ItemAppearance.Normal.Options.UseFont = true;
      }
      // Must follow the RowHeight assignment, because it may raise RowHeight to fit the icon.
      UpdateObjectPermissionMarkerMetrics();
      gridColumn7.MinWidth = this.LogicalToDeviceUnits(140);
      gridColumn2.MinWidth = this.LogicalToDeviceUnits(140);
      // Example at 96 DPI: a caption 40 pixels wide needs 40 + 16 = 56, so the 75-pixel floor
      // applies.
      entailGridColumn.MinWidth = Math.Max(this.LogicalToDeviceUnits(75), TextRenderer.MeasureText(entailGridColumn.Caption, this.Font).Width + this.LogicalToDeviceUnits(16));
      // Zero removes the upper limit so a long localized caption is never clipped.
      entailGridColumn.MaxWidth = 0;
      QueueObjectPermissionsLayout();
    }

    /// <summary>
    /// Many resize and font events coalesce into one posted update; the flag is cleared in finally
    /// so a throwing update doesn't block later ones. BeginInvoke needs a window handle, hence the
    /// handle check.
    /// </summary>
    private void QueueObjectPermissionsLayout()
    {
      if (_permissionLayoutQueued || objectPermissionsTablePanel == null || !this.IsHandleCreated || this.IsDisposed)
        return;
      _permissionLayoutQueued = true;
      this.BeginInvoke(new Action(() =>
      {
        try
        {
          if (this.IsDisposed)
            return;
          // Width is at least 400 logical units or the button plus horizontal padding; height is
          // at least 220 logical units or nine text lines, plus the button and margins. Example at
          // 96 DPI with a 17-pixel font: nine lines are 153, so 220 applies.
          this.MinimumSize = new Size(Math.Max(this.LogicalToDeviceUnits(400), buttonOptions.Width + objectPermissionsTablePanel.Padding.Horizontal), Math.Max(this.LogicalToDeviceUnits(220), this.Font.Height * 9) + buttonOptions.Height + buttonOptions.Margin.Vertical + permissionGroupsGridControl.Margin.Vertical + objectPermissionsTablePanel.Padding.Vertical);
        }
        finally
        {
          _permissionLayoutQueued = false;
        }
      }));
    }

    /// <summary>
    /// Skipped in the designer; the menu is bound to the form before loading so it has a host.
    /// </summary>
    private void objectPermissionsControl_Load(object sender, EventArgs e)
    {
      if (DesignModeHelper.IsDesignMode)
        return;
      BindObjectPermissionsMenu();
      EnsureObjectPermissionsLoaded();
      UpdateObjectPermissionsMetrics();
      UpdateUI();
    }

    /// <summary>
    /// Reacts only to becoming visible, which covers an Initialize that arrived while hidden;
    /// repeat calls cost little because loading stops once _initialized is set.
    /// </summary>
    private void pagePermissionsEditUserControl_VisibleChanged(object sender, EventArgs e)
    {
      if (DesignModeHelper.IsDesignMode || !this.Visible)
        return;
      BindObjectPermissionsMenu();
      EnsureObjectPermissionsLoaded();
      UpdateObjectPermissionsMetrics();
      UpdateUI();
    }

    private void BindObjectPermissionsMenu()
    {
      if (barManager == null || this.IsDisposed)
        return;
      // FindForm gives null while the control has no form, so OnParentChanged runs this again
      // after re-parenting.
      barManager.Form = (Control) this.FindForm();
    }

    protected override void OnParentChanged(EventArgs e)
    {
      base.OnParentChanged(e);
      BindObjectPermissionsMenu();
    }

    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged(e);
      UpdateObjectPermissionsMetrics();
    }

    /// <summary>
    /// Goes through PerformClick so a double-click follows the same checks as the Edit menu item.
    /// </summary>
    private void permissionGroupsListView_DoubleClick(object sender, EventArgs e)
    {
      UpdateUI();
      if (!buttonEdit.Enabled)
        return;
      buttonEdit.PerformClick();
    }

    private void permissionGroupsListView_RowCellStyle(object sender, RowCellStyleEventArgs e)
    {
      DevExpress.Utils.AppearanceObject appearance = e.Appearance;
      ObjectPermissionWrapper row = permissionGroupsGridView.GetRow(e.RowHandle) as ObjectPermissionWrapper;
      // Inherited rows turn gray; own rows and handles without a wrapper keep the default color.
      appearance.ForeColor = row == null || row.Permission.ObjectID == _elementToEdit.ID ? Color.Empty : Color.Gray;
    }

    private void permissionGroupsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (DesignModeHelper.IsDesignMode)
        return;
      UpdateUI();
    }

    private void permissionGroupsListView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
    {
      if (DesignModeHelper.IsDesignMode)
        return;
      UpdateUI();
    }

    /// <summary>
    /// No-op when already loaded or when nothing is bound.
    /// </summary>
    private void EnsureObjectPermissionsLoaded()
    {
      if (_initialized || _elementToEdit == null)
        return;
      ReadObjectPermissionGroupCount();
      fillPermissions();
    }

    private void fillPermissions()
    {
      // A null permission sequence becomes an empty list, so the grid always gets a data source.
      List<ObjectPermissionWrapper> objectPermissionWrapperList = ReadObjectPermissions()?.Select(new Func<ObjectPermission, ObjectPermissionWrapper>(CreateObjectPermissionWrapper)).ToList() ?? new List<ObjectPermissionWrapper>();
      _bindingPermissions = true;
      permissionGroupsGridView.BeginDataUpdate();
      try
      {
        // Kept in step with the grid so canAddPermission sees exactly the bound rows.
        _permissionRows = objectPermissionWrapperList;
        permissionGroupsGridControl.DataSource = (object) objectPermissionWrapperList;
        entailGridColumn.Visible = allowEntail;
        // When shown, the Entail column is placed at visible index 3, after the category, icon and
        // name columns.
        if (allowEntail)
          entailGridColumn.VisibleIndex = 3;
        permissionGroupsGridView.ClearSelection();
        permissionGroupsGridView.RefreshData();
        // Set only after binding succeeds; if anything throws, the control stays uninitialized and
        // the finally block still resets the binding flag and refreshes the menu.
        _initialized = true;
      }
      finally
      {
        permissionGroupsGridView.EndDataUpdate();
        _bindingPermissions = false;
        UpdateUI();
      }
      QueueObjectPermissionsLayout();
    }

    /// <summary>
    /// The checked and unchecked states of the Image column's check edit show two different icons,
    /// fully colorized to match the skin.
    /// </summary>
    private void InitializeObjectPermissionMarkers()
    {
      repositoryItemCheckEdit1.CheckStyle = CheckStyles.Style16;
      repositoryItemCheckEdit1.ImageOptions.SvgImageChecked = ModernActionIcons.Vector("users", false);
      repositoryItemCheckEdit1.ImageOptions.SvgImageUnchecked = ModernActionIcons.Vector("user", false);
      repositoryItemCheckEdit1.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Full;
    }

    private void UpdateObjectPermissionMarkerMetrics()
    {
      // Icon size is 1.5 times the font size in points, at least 16. Example: 9 pt gives 13.5,
      // rounded up to 14 and raised to 16; 12 pt gives 18.
      int val1 = Math.Max(16, (int) Math.Ceiling((double) this.Font.SizeInPoints * 1.5));
      repositoryItemCheckEdit1.ImageOptions.SvgImageSize = new Size(val1, val1);
      int logicalUnits = this.LogicalToDeviceUnits(val1 + 12);
      // Min and max are equal, which fixes the icon column's width.
      gridColumn1.MinWidth = gridColumn1.MaxWidth = Math.Max(logicalUnits, this.Font.Height + this.LogicalToDeviceUnits(8));
      permissionGroupsGridView.RowHeight = Math.Max(permissionGroupsGridView.RowHeight, this.LogicalToDeviceUnits(val1 + 8));
    }

    private void buttonMembers_ItemClick(object sender, ItemClickEventArgs e)
    {
      UpdateUI();
      if (!buttonMembers.Enabled)
        return;
      using (UserGroupUserListForm form = CreateObjectPermissionMembersForm())
      {
        // Single cannot fail here, because the Members item is enabled only when exactly one
        // wrapper row is selected.
        ObjectPermissionWrapper permissionWrapper = SelectedObjectPermissionRows().Single<ObjectPermissionWrapper>();
        InitializeObjectPermissionMembersForm(form, permissionWrapper.Permission);
        ShowObjectPermissionMembersForm(form);
      }
    }

    private void buttonRemoveChildPermissions_ItemClick(object sender, ItemClickEventArgs e)
    {
      UpdateUI();
      if (!buttonRemoveChildPermissions.Enabled)
        return;
      // Confirmation defaults to No; the recursive deletion runs in a progress worker that cannot
      // be cancelled.
      using (BeginObjectPermissionOperation())
      {
        if (ShowObjectPermissionMessage(new MyMessageBoxInformation()
        {
          Owner = this,
          Text = Properties.Resources.SR_ObjectPermissionsControl_RemoveChildPermissions,
          Caption = AppVersionInfo.AppName,
          Buttons = MessageBoxButtons.YesNo,
          Icon = MessageBoxIcon.Question,
          DefaultButton = MessageBoxDefaultButton.Button2
        }.SetButtonText(DialogResult.Yes, Properties.Resources.SR_Remove).SetButtonText(DialogResult.No, Properties.Resources.SR_Cancel)) != DialogResult.Yes)
          return;
        using (new BackgroundWorkerLongProgressGui(new BackgroundWorkerLongProgressGuiParameters()
        {
          Worker = ((_, __) => DeleteChildObjectPermissions(_elementToEdit)),
          CancellationMode = ProgressCancellationMode.NotCancelable
        }))
        {
        }
        UpdateUI();
      }
    }

    private void buttonNew_ItemClick(object sender, ItemClickEventArgs e)
    {
      UpdateUI();
      if (!buttonNew.Enabled)
        return;
      using (BeginObjectPermissionOperation())
      {
        // The object is assigned before the editor opens so the form can read it; cancelling the
        // dialog stores nothing.
        ObjectPermission permission = CreateObjectPermission();
        permission.Object = _elementToEdit;
        using (ObjectPermissionEditForm form = CreateObjectPermissionEditor())
        {
          InitializeObjectPermissionEditor(form, permission);
          if (ShowObjectPermissionEditor(form) == DialogResult.OK)
          {
            onBeforeAdd(EventArgs.Empty);
            // Assigned again after the BeforeAdd handlers have run, just before storing.
            permission.Object = _elementToEdit;
            StoreObjectPermission(permission);
            fillPermissions();
            UpdateUI();
          }
        }
      }
    }

    private void buttonEdit_ItemClick(object sender, ItemClickEventArgs e)
    {
      UpdateUI();
      if (!buttonEdit.Enabled)
        return;
      using (BeginObjectPermissionOperation())
      {
        // Single is safe, because Edit is enabled only when exactly one wrapper row is selected.
        ObjectPermission objectPermission = SelectedObjectPermissionRows().Single<ObjectPermissionWrapper>().Permission;
        // The editor works on a clone, so cancelling or making no change leaves the bound row
        // untouched.
        ObjectPermission objectPermission1 = (ObjectPermission) objectPermission.Clone();
        bool flag = objectPermission.ObjectID != _elementToEdit.ID;
        using (ObjectPermissionEditForm form = CreateObjectPermissionEditor())
        {
          InitializeObjectPermissionEditor(form, objectPermission1);
          // Stores only when Entail or AllowedPermissions changed; an OK without changes does
          // nothing.
          if (ShowObjectPermissionEditor(form) == DialogResult.OK && (objectPermission1.Entail != objectPermission.Entail || objectPermission1.AllowedPermissions != objectPermission.AllowedPermissions))
          {
            // For an inherited row, the clone gets new IDs and this object as owner, so saving
            // adds a permission here and leaves the inherited one as it is.
            if (flag)
            {
              objectPermission1.ResetID();
              objectPermission1.ResetUniqueID();
              onBeforeAdd(EventArgs.Empty);
              objectPermission1.Object = _elementToEdit;
            }
            StoreObjectPermission(objectPermission1);
            fillPermissions();
            UpdateUI();
          }
        }
      }
    }

    /// <summary>
    /// Rows from the last fillPermissions; starts empty so canAddPermission works before the first
    /// load.
    /// </summary>
    private List<ObjectPermissionWrapper> _permissionRows = new List<ObjectPermissionWrapper>();
    /// <summary>
    /// Set while a posted minimum-size update is pending.
    /// </summary>
    private bool _permissionLayoutQueued;

    /// <summary>
    /// Cumulated effective permissions include those inherited from other objects, which is why
    /// rows are told apart by ObjectID.
    /// </summary>
    protected virtual IEnumerable<ObjectPermission> ReadObjectPermissions()
    {
      return _elementToEdit?.CumulatedEffectivePermissions;
    }

    protected virtual void ReadObjectPermissionGroupCount()
    {
      MainHost.Current.CurrentProject.UserManager.GetAllUserGroupCount();
    }

    /// <summary>
    /// The Category value feeds the grid's grouping column.
    /// </summary>
    protected virtual (string Name, string Category) ReadObjectPermissionGroupText(ObjectPermission permission)
    {
      return (permission.UserGroupName, permission.UserGroupUICategoryName);
    }

    /// <summary>
    /// Each row gets the current entail flag and the bound object's ID along with the group name
    /// and category.
    /// </summary>
    private ObjectPermissionWrapper CreateObjectPermissionWrapper(ObjectPermission permission)
    {
      var groupText = ReadObjectPermissionGroupText(permission);
      return new ObjectPermissionWrapper(permission, allowEntail, _elementToEdit.ID, groupText.Name, groupText.Category);
    }

    protected virtual ObjectPermission CreateObjectPermission()
    {
      return MainHost.Current.CurrentProject.ObjectPermissionManager.CreateNewObjectPermission();
    }

    /// <summary>
    /// Saves with null store options; a permission whose IDs were reset is stored as a new record.
    /// </summary>
    protected virtual void StoreObjectPermission(ObjectPermission permission)
    {
      permission.Store((DBObjectStoreOptions) null);
    }

    protected virtual void DeleteObjectPermission(ObjectPermission permission) => permission.Delete();

    protected virtual void DeleteChildObjectPermissions(IPermittableObject owner)
    {
      new PermittableObjectController(owner.Project).DeleteAllPermissionsRecursive(owner, true);
    }

    protected virtual ObjectPermissionEditForm CreateObjectPermissionEditor()
    {
      return new ObjectPermissionEditForm();
    }

    protected virtual void InitializeObjectPermissionEditor(ObjectPermissionEditForm form, ObjectPermission permission)
    {
      form.Initialize(_elementToEdit, permission);
    }

    protected virtual DialogResult ShowObjectPermissionEditor(ObjectPermissionEditForm form)
    {
      return form.ShowDialog((IWin32Window) this);
    }

    protected virtual DialogResult ShowObjectPermissionMessage(MyMessageBoxInformation information)
    {
      return MyMessageBox.Show(information);
    }

    protected virtual bool HasObjectPermissionsClipboard()
    {
      return SybeNixClipboardBase.IsOnClipboard<ObjectPermission>(SybeNixClipboardBase.ForWhat.CutOrCopy);
    }

    protected virtual bool ReadObjectPermissionsClipboard(out ObjectPermissionCollection items, out bool isCopy)
    {
      return SybeNixClipboard.GetFromClipboard<ObjectPermissionCollection>(out items, out isCopy);
    }

    protected virtual void WriteObjectPermissionsClipboard(ObjectPermissionCollection items)
    {
      SybeNixClipboard.PutOnClipboard(items, true);
    }

    protected virtual UserGroupUserListForm CreateObjectPermissionMembersForm()
    {
      return new UserGroupUserListForm();
    }

    protected virtual void InitializeObjectPermissionMembersForm(UserGroupUserListForm form, ObjectPermission permission)
    {
      form.Initialize(permission.UserGroup);
    }

    protected virtual void ShowObjectPermissionMembersForm(UserGroupUserListForm form)
    {
      form.ShowDialog((IWin32Window) this);
    }
  }
}
