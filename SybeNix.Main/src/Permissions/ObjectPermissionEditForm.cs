/*
 * Modal dialog that edits one object permission record in place: its user group, its entail flag
 * and a set of flag permissions picked from a checked list. Initialize stores the owner and the
 * record. Binding then fills the group list, leaving out names that the owner's cumulated
 * effective permissions list for other groups, and copies the record into the controls, either at
 * Load or at once if the form is already visible. OK copies the controls back into the record and
 * validates it, restoring the three edited fields if anything throws. Three busy flags gate
 * UpdateUI and block rebinding, while the layout code derives label, button and minimum form sizes
 * from the current font and DPI in a deferred, coalesced pass.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ExtendedControlsLibrary.Skinning;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomListBox;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ZetaShortPaths;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Main.Permissions
{
  /// <summary>
  /// Permission editor for a single <see cref="ObjectPermission"/> record.
  /// </summary>
  public class ObjectPermissionEditForm : ExtendedFormBase
  {
    /// <summary>
    /// Group names hidden from the combo box and handed to the selector dialog; null means nothing
    /// is hidden.
    /// </summary>
    List<string> _ignoreUserGroupNames;
    /// <summary>
    /// Owner of the permission; its AllowEntail decides whether the entail checkbox is shown.
    /// </summary>
    IPermittableObject _obj;
    /// <summary>
    /// Record edited in place; IsEmpty marks a new permission whose group can still be chosen.
    /// </summary>
    ObjectPermission _permission;
    /// <summary>
    /// True only after a binding pass has finished both list filling and control filling; until
    /// then UpdateUI keeps every input and OK disabled.
    /// </summary>
    bool _editorReady;
    /// <summary>
    /// While set, UpdateUI returns early so half-filled controls are not evaluated;
    /// EnsurePermissionEditorCanBind rejects rebinding while this flag or either of the next two is
    /// set.
    /// </summary>
    bool _bindingEditor;
    /// <summary>
    /// Set while the group selector dialog is open, which disables the editor.
    /// </summary>
    bool _choosingGroup;
    /// <summary>
    /// Set while OK copies and validates the record, which disables the inputs during the save.
    /// </summary>
    bool _savingPermission;

    private void buttonOK_Click(object sender, EventArgs e)
    {
      // Recomputes OK's enabled state from the current controls; if OK would be disabled,
      // DialogResult None cancels the close that the button's DialogResult.OK would otherwise
      // trigger.
      UpdateUI();
      if (buttonOK.Enabled!=true)
      {
        DialogResult=DialogResult.None;
        return; 
      }

      // Snapshot of the fields FillControlsToItem overwrites, so a failed copy or validation
      // leaves the record as it was.
      var previousPermissionState=(
        _permission.Entail,
        _permission.UserGroupID,
        _permission.AllowedPermissions);
      // Disables the inputs before the record is touched.
      _savingPermission=true;
      UpdateUI();
      try
      {
        FillControlsToItem();
        ValidateEditedPermission();
      }
      catch
      {
        (_permission.Entail,_permission.UserGroupID,_permission.AllowedPermissions)=
          previousPermissionState;
        // The record has already been restored; keeping the dialog open and rethrowing passes the
        // original exception on unchanged.
        DialogResult=DialogResult.None;
        throw;
      }
      finally
      {
        // Cleared whether saving succeeded or not, so the inputs become editable again.
        _savingPermission=false;
        UpdateUI();
      }
    }

    private void userGroupComboBox_ButtonClick(object sender,
      ButtonPressedEventArgs e)
    {
      UpdateUI();
      // Index 1 is the second editor button added in InitializeComponent; index 0, the dropdown,
      // is left to the control. UpdateUI enables index 1 only for a new record with more than one
      // group.
      if (e.Button.Index!=1 || !e.Button.Enabled || !e.Button.Visible)
      {
        return;
      }

      _choosingGroup=true;
      UpdateUI();
      try
      {
        UserGroup selected;
        // The selector is disposed when this block exits, including the early returns on cancel or
        // on no selection.
        using (var selector=CreatePermissionGroupSelector())
        {
          InitializePermissionGroupSelector(selector);
          if (ShowPermissionGroupSelector(selector)!=DialogResult.OK)
          {
            return;
          }
          selected=ReadPermissionGroupSelection(selector);
          if (selected==null)
          {
            return;
          }
          // Matches by ID to the combo box's own instance rather than assigning the returned
          // object; a group absent from the filtered list leaves the selection unchanged.
          var matchingGroup=userGroupComboBox.Properties.Items
            .Cast<UserGroup>()
            .FirstOrDefault(group=>group.ID==selected.ID);
          if (matchingGroup!=null)
          {
            userGroupComboBox.SelectedItem=matchingGroup;
          }
        }
      }
      finally
      {
        _choosingGroup=false;
        UpdateUI();
      }
    }

    private void BindPermissionEditor()
    {
      // Lists must be filled before FillItemToControls, which looks the record's group up among
      // the combo items. If either step throws, _editorReady stays false and the editor stays
      // disabled.
      _editorReady=false;
      _bindingEditor=true;
      try
      {
        InitiallyFillLists();
        FillItemToControls();
        _editorReady=true;
      }
      finally
      {
        _bindingEditor=false;
        UpdateUI();
      }
      // Runs after binding so the new item count feeds the minimum list height.
      UpdatePermissionEditorMetrics();
    }

    /// <inheritdoc />
    protected override void InitiallyFillLists()
    {
      base.InitiallyFillLists();

      // The ignore set matches names case-insensitively; a null name list hides nothing.
      var ignored=new HashSet<string>(_ignoreUserGroupNames??
        new List<string>(), StringComparer.OrdinalIgnoreCase);
      // A null group list from the seam is treated as empty.
      var userGroups=ReadPermissionEditorGroups()??
        new List<UserGroup>();
      // Example: groups "Admins", "users" and "Guests" with ignored {"USERS"} yield the items
      // Admins, Guests in that order.
      var items=userGroups
        .Where(group=>!ignored.Contains(group.Name))
        .OrderBy(group=>group.Name,StringComparer.CurrentCultureIgnoreCase)
        .ToArray();

      userGroupComboBox.Properties.Items.BeginUpdate();
      try
      {
        // The selection is cleared before the items are replaced so no old instance stays
        // selected.
        userGroupComboBox.SelectedItem=null;
        userGroupComboBox.Properties.Items.Clear();
        userGroupComboBox.Properties.Items.AddRange(items);
        // Only a new (empty) record lets the group change; an existing record shows its group
        // read-only with every editor button hidden, the dropdown included.
        bool isNewPermission=_permission.IsEmpty;
        userGroupComboBox.TabStop=isNewPermission;
        userGroupComboBox.ReadOnly=!isNewPermission;
        userGroupComboBox.Properties.AllowFocused=isNewPermission;
        foreach (EditorButton button in
          userGroupComboBox.Properties.Buttons)
        {
          button.Visible=isNewPermission;
        }
        // Entail is offered only when the owner allows it.
        entailCheckBox.Visible=_obj.AllowEntail;
      }
      finally
      {
        userGroupComboBox.Properties.Items.EndUpdate();
      }
    }

    /// <inheritdoc />
    protected override void FillItemToControls()
    {
      base.FillItemToControls();

      //entail checkbox
      entailCheckBox.Checked=_permission.Entail;

      // Finds the record's group by ID among the filtered items; null when it is absent.
      var selectedGroup=userGroupComboBox.Properties.Items.Cast<UserGroup>()
        .FirstOrDefault(group=>group.ID==_permission.UserGroupID);
      userGroupComboBox.SelectedItem=selectedGroup;
      // A new record with no matching group defaults to the first group alphabetically; an
      // existing record whose group is not listed stays unselected, which keeps OK disabled.
      if (userGroupComboBox.SelectedItem==null && _permission.IsEmpty &&
        userGroupComboBox.Properties.Items.Count>0)
      {
        userGroupComboBox.SelectedIndex=0;
      }

      //permission checkboxes list
      try
      {
        permissionsListView.BeginUpdate();
        permissionsListView.Items.Clear();

        //object permission checkbox items
        var allowedObjectPermissionValues=
          Enum.GetValues<AllowedObjectPermissions>()
            .Where(value=>IsBrowsable(value));
        // Only enum values marked Browsable(true) are listed. Each is checked when any of its bits
        // is set in the record, so a value covering bits 1 and 2 shows checked when the record
        // holds only bit 1.
        foreach (var value in allowedObjectPermissionValues)
        {
          permissionsListView.Items.Add(
            new AllowedObjectPermissionWrapper(value),
            (_permission.AllowedPermissions & value)!=
             0);
        }
      }
      finally
      {
        permissionsListView.EndUpdate();
      }
    }

    /// <inheritdoc />
    protected override void FillControlsToItem()
    {
      // Copies in the reverse direction of FillItemToControls; it runs only from buttonOK_Click,
      // inside the restore-on-failure block.
      base.FillControlsToItem();

      //entail
      _permission.Entail=entailCheckBox.Checked;

      //UserGroup
      _permission.UserGroup=userGroupComboBox.SelectedItem as UserGroup;

      //permissions
      AllowedObjectPermissions allowedObjectPermissions=0;
      // ORs together the flags of all checked items; with nothing checked the result is 0.
      foreach (
        var item in
        from DevExpress.XtraEditors.Controls.CheckedListBoxItem item in
             permissionsListView.CheckedItems
        select (item.Value as AllowedObjectPermissionWrapper))
      {
        allowedObjectPermissions|=item.AllowedObjectPermission;
      }
      _permission.AllowedPermissions=allowedObjectPermissions;
    }

    /// <summary>
    /// Looks up the enum field named by value.ToString() and reads its Browsable attribute; a field
    /// without the attribute counts as not browsable.
    /// </summary>
    internal static bool IsBrowsable(object value)
    {
      var fi=value.GetType().GetField(value.ToString());
      BrowsableAttribute[] attributes=(BrowsableAttribute[])
        fi.GetCustomAttributes(typeof(BrowsableAttribute),false);
      return attributes.Length!=0 && attributes[0].Browsable;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ObjectPermissionEditForm"/> class.
    /// </summary>
    public ObjectPermissionEditForm()
    {
      // Layout setup runs after the designer so it can move the designer-created controls into the
      // table. UpdateUI then disables everything, and its short-circuit on editable keeps it from
      // reading the still-null record.
      InitializeComponent();
      InitializePermissionEditorLayout();
      UpdateUI();
    }

    /// <summary>
    /// Binds this editor to the owner object and the exact permission record to
    /// edit. The record is validated when OK is accepted.
    /// </summary>
    /// <param name="obj">Permittable object owning the permission.</param>
    /// <param name="myPermission">Permission record edited in place.</param>
    public void Initialize(IPermittableObject obj,
      ObjectPermission myPermission)
    {
      // Arguments and busy state are checked before the ignored names are computed, because that
      // seam dereferences both the owner and the record.
      ArgumentNullException.ThrowIfNull(obj);
      ArgumentNullException.ThrowIfNull(myPermission);
      EnsurePermissionEditorCanBind();
      Initialize(obj, myPermission,
        ReadPermissionEditorIgnoredGroups(obj, myPermission));
    }

    private void Initialize(IPermittableObject obj,
      ObjectPermission myPermission, IEnumerable<string> myIgnoreIDs)
    {
      ArgumentNullException.ThrowIfNull(obj);
      ArgumentNullException.ThrowIfNull(myPermission);
      EnsurePermissionEditorCanBind();
      // ToList copies the names, so later changes to the caller's sequence do not affect
      // filtering.
      var ignored=myIgnoreIDs==null ? null : myIgnoreIDs.ToList();

      _obj=obj;
      _permission=myPermission;
      _ignoreUserGroupNames=ignored;
      // Marks the editor unbound until the next binding pass completes.
      _editorReady=false;

      try
      {
        // Before the form is shown, binding waits for the Load handler; once it is visible,
        // rebinding happens immediately.
        if (IsHandleCreated && Visible)
          BindPermissionEditor();
      }
      finally
      {
        UpdateUI();
      }
    }

    private void EnsurePermissionEditorCanBind()
    {
      // Rebinding while one of these operations is in progress would replace the record or the
      // lists beneath it.
      if (_bindingEditor || _choosingGroup || _savingPermission)
        throw new InvalidOperationException(
          "Cannot rebind a permission editor during an active operation.");
    }

    /// <inheritdoc/>
    public override void UpdateUI()
    {
      base.UpdateUI();
      // Returns before InitializeComponent has created buttonOK, and also during binding.
      if (buttonOK==null || _bindingEditor)
        return;

      bool editable=_editorReady && !_choosingGroup && !_savingPermission;
      permissionsListView.Enabled=
      userGroupComboBox.Enabled=
      entailCheckBox.Enabled=editable;
      // OK additionally requires a selected group.
      buttonOK.Enabled=editable && userGroupComboBox.SelectedItem!=null;
      // The browse button needs a new record, a writable combo box and at least two groups to
      // choose between.
      userGroupComboBox.Properties.Buttons[1].Enabled=editable &&
        _permission.IsEmpty && !userGroupComboBox.ReadOnly &&
        userGroupComboBox.Properties.Items.Count>1;
    }

    #region control events
    private void PagePermissionEditForm_Load(object sender, EventArgs e)
    {
      // Binds only if Initialize was called before the form was shown; otherwise binding happens
      // in Initialize once the form is visible.
      if (_permission!=null)
      {
        BindPermissionEditor();
      }
      this.CenterToParent();
      UpdatePermissionEditorMetrics();
    }

    private void ObjectPermissionEditForm_Shown(object sender, EventArgs e)
    {
      UpdatePermissionEditorMetrics();
      // Focus goes to the group box when it can still be changed, otherwise to the permission
      // list.
      if (userGroupComboBox.CanFocus && !userGroupComboBox.ReadOnly)
      {
        userGroupComboBox.Focus();
      }
      else
      {
        permissionsListView.Focus();
      }
    }

    /// <summary>
    /// Selection and check changes re-run UpdateUI, whose OK state depends on a group being
    /// selected.
    /// </summary>
    private void userGroupComboBox_SelectedIndexChanged(object sender,
      EventArgs e)
    {
      UpdateUI();
    }

    private void permissionsListView_SelectedIndexChanged(object sender,
      EventArgs e)
    {
      UpdateUI();
    }

    private void permissionsListView_ItemCheck(object sender,
      DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
    {
      UpdateUI();
    }

    #endregion

    #region Sub Classes
    /// <summary>
    /// List item holding one flag value; ToString supplies the enum description text through
    /// StringHelper for display in the checked list.
    /// </summary>
    private sealed class AllowedObjectPermissionWrapper
    {
      public AllowedObjectPermissionWrapper(
        AllowedObjectPermissions allowedObjectPermissions)
      {
        AllowedObjectPermission=allowedObjectPermissions;
      }
      public AllowedObjectPermissions AllowedObjectPermission { get; private set;}

      public override String ToString()
      {
        return StringHelper.GetEnumDescription(AllowedObjectPermission,true);
      }
    }
    #endregion

    private System.ComponentModel.IContainer components;
    private MySimpleButton buttonCancel;
    private MySimpleButton buttonOK;
    private MyLabelControl label2;
    private MyCheckEdit entailCheckBox;
    private MyPanelControl panelControl1;
    private MyComboBoxEdit userGroupComboBox;
    private MyLabelControl labelControl1;
    private MyCheckedListBoxControl permissionsListView;
    /// <summary>
    /// Created in InitializePermissionEditorLayout rather than by the designer; it stays null until
    /// then, which UpdatePermissionEditorMetrics checks.
    /// </summary>
    private DevExpress.Utils.Layout.TablePanel permissionEditorTablePanel;

    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
    private DevExpress.XtraBars.BarButtonItem buttonMenuLink;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components!=null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectPermissionEditForm));
      this.userGroupComboBox = new ExtendedControlsLibrary.Skinning.CustomComboBoxEdit.MyComboBoxEdit();
      this.entailCheckBox = new ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit();
      this.label2 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
      this.buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
      this.buttonOK = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
      this.panelControl1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
      this.permissionsListView = new ExtendedControlsLibrary.Skinning.CustomListBox.MyCheckedListBoxControl();
      this.labelControl1 = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
      this.barManager = new DevExpress.XtraBars.BarManager(this.components);
      this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
      this.buttonMenuImport = new DevExpress.XtraBars.BarButtonItem();
      this.buttonMenuLink = new DevExpress.XtraBars.BarButtonItem();
      this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
      ((System.ComponentModel.ISupportInitialize)(this.userGroupComboBox.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.entailCheckBox.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
      this.panelControl1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.permissionsListView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
      this.formBottomPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // userGroupComboBox
      // 
      resources.ApplyResources(this.userGroupComboBox, "userGroupComboBox");
      this.userGroupComboBox.Name = "userGroupComboBox";
      this.userGroupComboBox.Properties.AccessibleDescription = resources.GetString("userGroupComboBox.Properties.AccessibleDescription");
      this.userGroupComboBox.Properties.AccessibleName = resources.GetString("userGroupComboBox.Properties.AccessibleName");
      this.userGroupComboBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("userGroupComboBox.Properties.Appearance.Font")));
      this.userGroupComboBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("userGroupComboBox.Properties.Appearance.FontSizeDelta")));
      this.userGroupComboBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("userGroupComboBox.Properties.Appearance.FontStyleDelta")));
      this.userGroupComboBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("userGroupComboBox.Properties.Appearance.GradientMode")));
      this.userGroupComboBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("userGroupComboBox.Properties.Appearance.Image")));
      this.userGroupComboBox.Properties.Appearance.Options.UseFont = true;
      this.userGroupComboBox.Properties.AutoHeight = ((bool)(resources.GetObject("userGroupComboBox.Properties.AutoHeight")));
      this.userGroupComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("userGroupComboBox.Properties.Buttons")))),
            new DevExpress.XtraEditors.Controls.EditorButton()});
      this.userGroupComboBox.Properties.DropDownRows = 20;
      this.userGroupComboBox.Properties.NullValuePrompt = resources.GetString("userGroupComboBox.Properties.NullValuePrompt");
      this.userGroupComboBox.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("userGroupComboBox.Properties.NullValuePromptShowForEmptyValue")));
      this.userGroupComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      this.userGroupComboBox.SelectedIndexChanged += new System.EventHandler(this.userGroupComboBox_SelectedIndexChanged);
      this.userGroupComboBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.userGroupComboBox_ButtonClick);
      // 
      // entailCheckBox
      // 
      resources.ApplyResources(this.entailCheckBox, "entailCheckBox");
      this.entailCheckBox.Name = "entailCheckBox";
      this.entailCheckBox.Properties.AccessibleDescription = resources.GetString("entailCheckBox.Properties.AccessibleDescription");
      this.entailCheckBox.Properties.AccessibleName = resources.GetString("entailCheckBox.Properties.AccessibleName");
      this.entailCheckBox.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("entailCheckBox.Properties.Appearance.Font")));
      this.entailCheckBox.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("entailCheckBox.Properties.Appearance.FontSizeDelta")));
      this.entailCheckBox.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("entailCheckBox.Properties.Appearance.FontStyleDelta")));
      this.entailCheckBox.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("entailCheckBox.Properties.Appearance.GradientMode")));
      this.entailCheckBox.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("entailCheckBox.Properties.Appearance.Image")));
      this.entailCheckBox.Properties.Appearance.Options.UseFont = true;
      this.entailCheckBox.Properties.AutoHeight = ((bool)(resources.GetObject("entailCheckBox.Properties.AutoHeight")));
      this.entailCheckBox.Properties.AutoWidth = true;
      this.entailCheckBox.Properties.Caption = resources.GetString("entailCheckBox.Properties.Caption");
      this.entailCheckBox.Properties.DisplayValueChecked = resources.GetString("entailCheckBox.Properties.DisplayValueChecked");
      this.entailCheckBox.Properties.DisplayValueGrayed = resources.GetString("entailCheckBox.Properties.DisplayValueGrayed");
      this.entailCheckBox.Properties.DisplayValueUnchecked = resources.GetString("entailCheckBox.Properties.DisplayValueUnchecked");
      this.entailCheckBox.Properties.GlyphVerticalAlignment = ((DevExpress.Utils.VertAlignment)(resources.GetObject("entailCheckBox.Properties.GlyphVerticalAlignment")));
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("label2.Appearance.Font")));
      this.label2.Appearance.FontSizeDelta = ((int)(resources.GetObject("label2.Appearance.FontSizeDelta")));
      this.label2.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("label2.Appearance.FontStyleDelta")));
      this.label2.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("label2.Appearance.GradientMode")));
      this.label2.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("label2.Appearance.Image")));
      this.label2.Appearance.Options.UseFont = true;
      this.label2.Name = "label2";
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
      this.buttonCancel.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonCancel.Appearance.FontSizeDelta")));
      this.buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonCancel.Appearance.FontStyleDelta")));
      this.buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonCancel.Appearance.GradientMode")));
      this.buttonCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Appearance.Image")));
      this.buttonCancel.Appearance.Options.UseFont = true;
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
      this.buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.WantDrawFocusRectangle = true;
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
      this.buttonOK.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonOK.Appearance.FontSizeDelta")));
      this.buttonOK.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonOK.Appearance.FontStyleDelta")));
      this.buttonOK.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonOK.Appearance.GradientMode")));
      this.buttonOK.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Appearance.Image")));
      this.buttonOK.Appearance.Options.UseFont = true;
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageOptions.ImageIndex")));
      this.buttonOK.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonOK.ImageOptions.SvgImage")));
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.WantDrawFocusRectangle = true;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // panelControl1
      // 
      resources.ApplyResources(this.panelControl1, "panelControl1");
      this.panelControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelControl1.Appearance.BackColor")));
      this.panelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("panelControl1.Appearance.FontSizeDelta")));
      this.panelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("panelControl1.Appearance.FontStyleDelta")));
      this.panelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("panelControl1.Appearance.GradientMode")));
      this.panelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("panelControl1.Appearance.Image")));
      this.panelControl1.Appearance.Options.UseBackColor = true;
      this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.panelControl1.Controls.Add(this.permissionsListView);
      this.panelControl1.Controls.Add(this.userGroupComboBox);
      this.panelControl1.Controls.Add(this.entailCheckBox);
      this.panelControl1.Controls.Add(this.label2);
      this.panelControl1.Controls.Add(this.labelControl1);
      this.panelControl1.Name = "panelControl1";
      // 
      // permissionsListView
      // 
      resources.ApplyResources(this.permissionsListView, "permissionsListView");
      this.permissionsListView.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("permissionsListView.Appearance.Font")));
      this.permissionsListView.Appearance.FontSizeDelta = ((int)(resources.GetObject("permissionsListView.Appearance.FontSizeDelta")));
      this.permissionsListView.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("permissionsListView.Appearance.FontStyleDelta")));
      this.permissionsListView.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("permissionsListView.Appearance.GradientMode")));
      this.permissionsListView.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("permissionsListView.Appearance.Image")));
      this.permissionsListView.Appearance.Options.UseFont = true;
      this.permissionsListView.CheckOnClick = true;
      this.permissionsListView.Name = "permissionsListView";
      this.permissionsListView.ItemCheck += new DevExpress.XtraEditors.Controls.ItemCheckEventHandler(this.permissionsListView_ItemCheck);
      this.permissionsListView.SelectedIndexChanged += new System.EventHandler(this.permissionsListView_SelectedIndexChanged);
      // 
      // labelControl1
      // 
      resources.ApplyResources(this.labelControl1, "labelControl1");
      this.labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
      this.labelControl1.Appearance.FontSizeDelta = ((int)(resources.GetObject("labelControl1.Appearance.FontSizeDelta")));
      this.labelControl1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("labelControl1.Appearance.FontStyleDelta")));
      this.labelControl1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("labelControl1.Appearance.GradientMode")));
      this.labelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl1.Appearance.Image")));
      this.labelControl1.Appearance.Options.UseFont = true;
      this.labelControl1.Name = "labelControl1";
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
      resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
      this.barDockControlTop.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlTop.Appearance.FontSizeDelta")));
      this.barDockControlTop.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlTop.Appearance.FontStyleDelta")));
      this.barDockControlTop.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlTop.Appearance.GradientMode")));
      this.barDockControlTop.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlTop.Appearance.Image")));
      this.barDockControlTop.CausesValidation = false;
      this.barDockControlTop.Manager = this.barManager;
      // 
      // barDockControlBottom
      // 
      resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
      this.barDockControlBottom.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlBottom.Appearance.FontSizeDelta")));
      this.barDockControlBottom.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlBottom.Appearance.FontStyleDelta")));
      this.barDockControlBottom.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlBottom.Appearance.GradientMode")));
      this.barDockControlBottom.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlBottom.Appearance.Image")));
      this.barDockControlBottom.CausesValidation = false;
      this.barDockControlBottom.Manager = this.barManager;
      // 
      // barDockControlLeft
      // 
      resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
      this.barDockControlLeft.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlLeft.Appearance.FontSizeDelta")));
      this.barDockControlLeft.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlLeft.Appearance.FontStyleDelta")));
      this.barDockControlLeft.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlLeft.Appearance.GradientMode")));
      this.barDockControlLeft.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlLeft.Appearance.Image")));
      this.barDockControlLeft.CausesValidation = false;
      this.barDockControlLeft.Manager = this.barManager;
      // 
      // barDockControlRight
      // 
      resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
      this.barDockControlRight.Appearance.FontSizeDelta = ((int)(resources.GetObject("barDockControlRight.Appearance.FontSizeDelta")));
      this.barDockControlRight.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("barDockControlRight.Appearance.FontStyleDelta")));
      this.barDockControlRight.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("barDockControlRight.Appearance.GradientMode")));
      this.barDockControlRight.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("barDockControlRight.Appearance.Image")));
      this.barDockControlRight.CausesValidation = false;
      this.barDockControlRight.Manager = this.barManager;
      // 
      // buttonMenuImport
      // 
      resources.ApplyResources(this.buttonMenuImport, "buttonMenuImport");
      this.buttonMenuImport.Id = 0;
      this.buttonMenuImport.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuImport.ImageOptions.ImageIndex")));
      this.buttonMenuImport.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuImport.ImageOptions.SvgImage")));
      this.buttonMenuImport.Name = "buttonMenuImport";
      // 
      // buttonMenuLink
      // 
      resources.ApplyResources(this.buttonMenuLink, "buttonMenuLink");
      this.buttonMenuLink.Id = 1;
      this.buttonMenuLink.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonMenuLink.ImageOptions.ImageIndex")));
      this.buttonMenuLink.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonMenuLink.ImageOptions.SvgImage")));
      this.buttonMenuLink.Name = "buttonMenuLink";
      // 
      // formBottomPanel1
      // 
      resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
      this.formBottomPanel1.Controls.Add(this.buttonCancel);
      this.formBottomPanel1.Controls.Add(this.buttonOK);
      this.formBottomPanel1.Name = "formBottomPanel1";
      // 
      // ObjectPermissionEditForm
      // 
      this.AcceptButton = this.buttonOK;
      resources.ApplyResources(this, "$this");
      this.Appearance.FontSizeDelta = ((int)(resources.GetObject("ObjectPermissionEditForm.Appearance.FontSizeDelta")));
      this.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("ObjectPermissionEditForm.Appearance.FontStyleDelta")));
      this.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("ObjectPermissionEditForm.Appearance.GradientMode")));
      this.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("ObjectPermissionEditForm.Appearance.Image")));
      this.Appearance.Options.UseFont = true;
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.panelControl1);
      this.Controls.Add(this.formBottomPanel1);
      this.Controls.Add(this.barDockControlLeft);
      this.Controls.Add(this.barDockControlRight);
      this.Controls.Add(this.barDockControlBottom);
      this.Controls.Add(this.barDockControlTop);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ObjectPermissionEditForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.Load += new System.EventHandler(this.PagePermissionEditForm_Load);
      this.Shown += new System.EventHandler(this.ObjectPermissionEditForm_Shown);
      ((System.ComponentModel.ISupportInitialize)(this.userGroupComboBox.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.entailCheckBox.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
      this.panelControl1.ResumeLayout(false);
      this.panelControl1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.permissionsListView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
      this.formBottomPanel1.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;

    #region Form Table Layout

    /// <summary>
    /// Coalesces layout requests: while a posted pass is pending, further requests are dropped.
    /// </summary>
    private bool _permissionLayoutQueued;

    private void InitializePermissionEditorLayout()
    {
      // The panel fills the client area and hosts a table whose column 0 auto-sizes for labels and
      // column 1 takes the rest; row 1, holding the list, stretches.
      this.panelControl1.Dock = DockStyle.Fill;
      this.panelControl1.Padding = Padding.Empty;
      this.panelControl1.MinimumSize =
        this.panelControl1.MaximumSize = Size.Empty;

      var table = new DevExpress.Utils.Layout.TablePanel
      {
        Name = "permissionEditorTablePanel",
        Dock = DockStyle.Fill,
        Padding = new Padding(16),
      };
      this.permissionEditorTablePanel = table;
      table.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(
        DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize,1f));
      table.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(
        DevExpress.Utils.Layout.TablePanelEntityStyle.Relative,100f));
      table.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(
        DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize,1f));
      table.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(
        DevExpress.Utils.Layout.TablePanelEntityStyle.Relative,100f));
      table.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(
        DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize,1f));
      this.panelControl1.Controls.Add(table);

      // Row 0 holds the group label and combo box, row 1 the permissions label and list, and row 2
      // the entail checkbox under the editors in column 1.
      Helper.Layout.DialogTableLayout.AddCell(table,label2,0,0,
        new Padding(0,4,12,12));
      Helper.Layout.DialogTableLayout.AddCell(table,userGroupComboBox,0,1,
        new Padding(0,0,0,12));
      Helper.Layout.DialogTableLayout.AddCell(table,labelControl1,1,0,
        new Padding(0,4,12,12));
      Helper.Layout.DialogTableLayout.AddCell(table,permissionsListView,1,1,
        new Padding(0,0,0,12));
      Helper.Layout.DialogTableLayout.AddCell(table,entailCheckBox,2,1,
        Padding.Empty);

      // Keep the checkbox label inside the two-column table.
      entailCheckBox.Properties.AutoWidth=false;
      // The glyph and text align to the top so a wrapped entail caption reads from its first line.
      entailCheckBox.Properties.GlyphVerticalAlignment=VertAlignment.Top;
      entailCheckBox.Properties.Appearance.TextOptions.VAlignment=
        VertAlignment.Top;
      userGroupComboBox.Properties.AutoHeight=true;
      permissionsListView.ItemAutoHeight=true;
      permissionsListView.Appearance.TextOptions.WordWrap=DevExpress.Utils.
        WordWrap.Wrap;
      permissionsListView.Appearance.Options.UseTextOptions=true;
      Helper.Layout.CheckedListVectorGlyphs.Apply(permissionsListView);

      // The OK and Cancel buttons go into the footer panel below the table.
      Helper.Layout.DialogTableLayout.AddFooter(this,formBottomPanel1,
        buttonOK,buttonCancel,false,null);

      // Font and DPI changes recompute all metrics; size changes only re-run the deferred
      // minimum-size pass.
      FontChanged+=(_,_)=>UpdatePermissionEditorMetrics();
      DpiChanged+=(_,_)=>UpdatePermissionEditorMetrics();
      SizeChanged+=(_,_)=>QueuePermissionEditorLayout();
      entailCheckBox.SizeChanged+=(_,_)=>QueuePermissionEditorLayout();
      foreach (var button in new[] { buttonOK, buttonCancel })
        button.SizeChanged+=(_,_)=>QueuePermissionEditorLayout();
      UpdatePermissionEditorMetrics();
    }

    private void UpdatePermissionEditorMetrics()
    {
      if (permissionEditorTablePanel==null)
        return;

      foreach (var label in new[] { label2,labelControl1 })
      {
        label.Font=Font;
        label.Appearance.Font=Font;
        label.Appearance.Options.UseFont=true;
        // The label minimum width is the single-line text width, so the auto-sized column neither
        // wraps nor clips the label.
        label.MinimumSize=new Size(TextRenderer.MeasureText(
          label.Text,Font,Size.Empty,TextFormatFlags.SingleLine|
          TextFormatFlags.NoPrefix).Width,0);
      }

      userGroupComboBox.Font=Font;
      userGroupComboBox.Properties.Appearance.Font=Font;
      userGroupComboBox.Properties.AppearanceDropDown.Font=Font;
      userGroupComboBox.Properties.Appearance.Options.UseFont=true;
      userGroupComboBox.Properties.AppearanceDropDown.Options.UseFont=true;

      // Glyph size in logical pixels is 1.5 times the point size, with a minimum of 18: a 9pt font
      // gives ceil(13.5)=14, raised to 18, while 14pt gives 21.
      int controlSize=Math.Max(18,(int)Math.Ceiling(Font.SizeInPoints*1.5));
      entailCheckBox.Font=Font;
      entailCheckBox.Properties.Appearance.Font=Font;
      entailCheckBox.Properties.Appearance.Options.UseFont=true;
      entailCheckBox.Properties.CheckBoxOptions.Style=
        CheckBoxStyle.SvgCheckBox1;
      entailCheckBox.Properties.CheckBoxOptions.SvgImageSize=
        new Size(controlSize,controlSize);

      permissionsListView.Font=Font;
      permissionsListView.Appearance.Font=Font;
      permissionsListView.Appearance.Options.UseFont=true;
      permissionsListView.ImageOptions.SvgImageSize=
        new Size(controlSize,controlSize);
      // Item height is the larger of the font height and the scaled glyph, plus 8 logical pixels
      // of spacing.
      permissionsListView.ItemHeight=Math.Max(Font.Height,
        LogicalToDeviceUnits(controlSize))+LogicalToDeviceUnits(8);

      foreach (var button in new[] { buttonOK, buttonCancel })
      {
        button.Font=Font;
        button.Appearance.Font=Font;
        button.Appearance.Options.UseFont=true;
        button.Padding=new Padding(LogicalToDeviceUnits(12),
          LogicalToDeviceUnits(4),
          LogicalToDeviceUnits(12),
          LogicalToDeviceUnits(4));
        button.MaximumSize=Size.Empty;
        // Buttons get a minimum of 75×28 logical pixels; QueuePermissionEditorLayout widens them
        // further.
        button.MinimumSize=LogicalToDeviceUnits(new Size(75,28));
      }

      QueuePermissionEditorLayout();
    }

    private void QueuePermissionEditorLayout()
    {
      // Skipped while a pass is pending, or when there is no handle to post to.
      if (_permissionLayoutQueued || !IsHandleCreated || IsDisposed)
        return;
      _permissionLayoutQueued=true;
      // Posted so it runs after the current event handler returns; the flag is cleared in finally
      // even when the pass returns early or throws.
      BeginInvoke(new Action(() =>
      {
        try
        {
          if (IsDisposed || !Visible)
            return;

          // The base width comes from the Cancel button's resource size, scaled to device units.
          var oldButtonSize=Helper.Layout.DialogTableLayout
            .ResourceButtonSize(typeof(ObjectPermissionEditForm),buttonCancel);
          int baseButtonWidth=LogicalToDeviceUnits(oldButtonSize.Width);
          foreach (var button in new[] { buttonOK, buttonCancel })
          {
            var preferred=button.GetPreferredSize(Size.Empty);
            int frameHeight=Math.Max(LogicalToDeviceUnits(28),preferred.Height);
            var textSize=TextRenderer.MeasureText(button.Text,button.Font,
              Size.Empty,
              TextFormatFlags.SingleLine|TextFormatFlags.NoPadding);
            // Each button is at least the base width, its preferred width, and its text width plus
            // horizontal padding; its height is fixed to the frame height.
            button.MinimumSize=new Size(Math.Max(Math.Max(baseButtonWidth,
              preferred.Width),textSize.Width+button.Padding.Horizontal),frameHeight);
            button.MaximumSize=new Size(int.MaxValue,frameHeight);
          }

          // When neither button exceeds twice the base width, both get the same size. With base
          // 75, minimums of 80 and 90 both become 90, while 160 against 75 leaves them unequal.
          if (Math.Max(buttonOK.MinimumSize.Width,
            buttonCancel.MinimumSize.Width)<=baseButtonWidth*2)
          {
            int buttonWidth=Math.Max(buttonOK.MinimumSize.Width,
              buttonCancel.MinimumSize.Width);
            int buttonHeight=Math.Max(buttonOK.MinimumSize.Height,
              buttonCancel.MinimumSize.Height);
            (buttonOK.MinimumSize,buttonCancel.MinimumSize)=(
              new Size(buttonWidth,buttonHeight),
              new Size(buttonWidth,buttonHeight));
          }

          // The footer and table are laid out before their sizes are read below.
          formBottomPanel1.NormalizeFooterLayout();
          buttonOK.Parent.PerformLayout();
          permissionEditorTablePanel.PerformLayout();

          // Width of the label column: the wider label plus its horizontal margin.
          int requiredLabelWidth=Math.Max(label2.CalcBestSize().Width,
            labelControl1.CalcBestSize().Width)+label2.Margin.Horizontal;
          int requiredButtonWidth=
            buttonOK.Width+buttonOK.Margin.Horizontal+
            buttonCancel.Width+buttonCancel.Margin.Horizontal+
            formBottomPanel1.Padding.Horizontal;
          // The form must fit the wider of the button row and the label column plus 280 logical
          // pixels for the editors.
          int requiredWidth=Math.Max(requiredButtonWidth,
            requiredLabelWidth+LogicalToDeviceUnits(280)+
            permissionEditorTablePanel.Padding.Horizontal);
          // The list shows up to four items and is at least 110 logical pixels tall: with 30-pixel
          // items, 6 items give 120 and 2 items give 110.
          int requiredListHeight=Math.Max(LogicalToDeviceUnits(110),
            permissionsListView.ItemHeight*Math.Min(4,
              permissionsListView.Items.Count));
          // The entail caption is measured wrapped to the width left in column 1 minus 24 for the
          // glyph; Math.Max(1, …) keeps that width positive.
          var entailTextSize=TextRenderer.MeasureText(entailCheckBox.Text,
            Font,
            new Size(Math.Max(1,requiredWidth-requiredLabelWidth-
              permissionEditorTablePanel.Padding.Horizontal-
              LogicalToDeviceUnits(24)),int.MaxValue),
            TextFormatFlags.WordBreak|TextFormatFlags.NoPrefix);
          int entailControlHeight=entailTextSize.Height+
            LogicalToDeviceUnits(4);
          // Height stacks the footer, the table padding, the combo box, the list and, when
          // visible, the entail row of at least 22 logical pixels.
          int requiredHeight=
            formBottomPanel1.GetPreferredSize(Size.Empty).Height+
            permissionEditorTablePanel.Padding.Vertical+
            userGroupComboBox.GetPreferredSize(Size.Empty).Height+
            userGroupComboBox.Margin.Vertical+requiredListHeight+
            permissionsListView.Margin.Vertical+
            (entailCheckBox.Visible ? Math.Max(LogicalToDeviceUnits(22),
              entailControlHeight) : 0);
          var size=new Size(requiredWidth,requiredHeight);
          // Converts the client size to a window size that includes the borders and caption.
          MinimumSize=SizeFromClientSize(size);
        }
        finally { _permissionLayoutQueued=false; }
      }));
    }

    #endregion

    #region Host-independent permission editor seams

    /// <summary>
    /// Overridable source of the group list, reading every user group of the current project from
    /// the application host.
    /// </summary>
    protected virtual List<UserGroup> ReadPermissionEditorGroups()
    {
      var groups=AppHost.MainHost.Current.CurrentProject.UserManager.
        GetAllUserGroups();
      return groups==null ? null : groups.ToList();
    }

    /// <summary>
    /// Returns the names of the groups listed in the owner's cumulated effective permissions,
    /// excluding the edited record's own group; these are hidden from the combo box and the
    /// selector.
    /// </summary>
    protected virtual IEnumerable<string> ReadPermissionEditorIgnoredGroups(
      IPermittableObject owner,ObjectPermission permission)
    {
      var currentName=permission.UserGroupName;
      return owner.CumulatedEffectivePermissions
        .Select(item=>item.UserGroupName)
        .Where(name=>!name.EqualsNoCase(currentName))
        .ToArray();
    }

    protected virtual UserGroupSelectionForm CreatePermissionGroupSelector()
    {
      return new UserGroupSelectionForm();
    }

    protected virtual void InitializePermissionGroupSelector(
      UserGroupSelectionForm form)
    {
      // The selector starts from the current selection and receives the same hidden names.
      form.Initialize(userGroupComboBox.SelectedItem as UserGroup,
        _ignoreUserGroupNames);
    }

    protected virtual DialogResult ShowPermissionGroupSelector(
      UserGroupSelectionForm form)
    {
      // Shown modally with this form as its owner.
      return form.ShowDialog(this);
    }

    protected virtual UserGroup ReadPermissionGroupSelection(
      UserGroupSelectionForm form)
    {
      return form.SelectedUserGroup;
    }

    protected virtual void ValidateEditedPermission()
    {
      // Exceptions thrown here reach buttonOK_Click, which restores the record and keeps the
      // dialog open.
      _permission.Validate();
    }

    #endregion
  }
}
