/*
 * A WinForms user control that lists a QuickStyle's fields in a flat tree list, either the input
 * fields or the others, and lets the user add, edit, delete and reorder them. Initialize takes a
 * snapshot of the fields into _fieldItems, and checkAndInitialize fills the tree from it later,
 * once the control is loaded or visible. Each user action runs through ExecuteQuickFieldsAction,
 * which marks the control busy, stops the owning form from closing and refreshes button states
 * before and after. EnsureQuickFieldsOrder keeps OrderPosition strictly increasing in tree order.
 * Layout metrics are reapplied on font, DPI, size and button text changes, and a deferred pass
 * sets MinimumSize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

using DevExpress.XtraTreeList.Columns;

using VelbeLio;

using SybeNix.AppVersion;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Properties;
using DevExpress.Utils.Layout;
using SybeNix.Main.Helper.Layout;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;

using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.ThreadPooling;


namespace SybeNix.Main.TestUnitsAndCases.QuickStyles;


[SuppressMessage("Maintainability", "CA1515:Consider making public types internal")]
public class QuickStyleFieldsControl : ExtendedUserControlBase {
  /// <summary>
  /// True once the tree has been filled from _fieldItems; until then HasRows counts the snapshot
  /// instead of the tree nodes.
  /// </summary>
  private bool _fieldsShown;
  private QuickStyle? _style;
  /// <summary>
  /// Which subset of the style's fields is shown (matched against IsForInput); it is also passed to
  /// the field editor.
  /// </summary>
  private bool _forInput;
  /// <summary>
  /// Set by Initialize; until it is true, the tree and every button stay disabled and
  /// ExecuteQuickFieldsAction does nothing.
  /// </summary>
  private bool _fieldsBound;
  /// <summary>
  /// Busy during Initialize or checkAndInitialize; _actingFields below is busy during a user
  /// action, and either one makes QuickFieldsBusy true.
  /// </summary>
  private bool _bindingFields;
  private bool _actingFields;
  /// <summary>
  /// When set, the next EnsureQuickFieldsOrder rewrites every position as 0, 1, 2, ... instead of
  /// only those out of order; it is set after a failed store or a failed move.
  /// </summary>
  private bool _forceFieldOrderSync;
  private bool _AllowNew;
  private bool _AllowEdit;
  /// <summary>
  /// Snapshot made by Initialize; a null field name is stored as an empty string.
  /// </summary>
  private (QuickStyleField Field, string Name, string Type)[] _fieldItems = [];

  private IContainer? components;
  private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonEdit;
  private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonDelete;
  private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonNew;
  private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonMoveDown;
  private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonMoveUp;
  private TablePanel fieldsTablePanel;
  private ExtendedTreeListControl quickStyleFieldsTreeList;
  private TreeListColumn nameTreeListColumn;
  private TreeListColumn typeTreeListColumn;
  private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
  /// <summary>
  /// Side panel holding the five buttons; UpdateQuickFieldsMetrics casts each of its child controls
  /// to SimpleButton.
  /// </summary>
  private PresetLayout.SideActionsPanel _quickFieldsActions;

  internal bool IsBusy => QuickFieldsBusy;
  private bool QuickFieldsBusy => _bindingFields || _actingFields;

  /// <summary>
  /// The layout step needs the designer controls that InitializeComponent creates; UpdateUI then
  /// disables everything because no style is bound yet.
  /// </summary>
  public QuickStyleFieldsControl() {
    this.InitializeComponent();
    this.InitializeQuickFieldsLayout();
    this.UpdateUI();
  }

  /// <summary>
  /// Re-entrancy guard for UpdateUI, because ReallyNeedUpdateUI handlers run inside it.
  /// </summary>
  private bool _inside;
  /// <summary>
  /// Allows at most one deferred measuring pass to be queued; _measuringFields stops that pass from
  /// queuing another.
  /// </summary>
  private bool _fieldsMetricsQueued;
  private bool _measuringFields;


  /// <summary>
  /// Cancelling the editor stores nothing. The first EnsureQuickFieldsOrder normalizes the existing
  /// rows; the second one, after the append, gives the new field a position above the last row. For
  /// example, with rows at 0, 1, 2 and a new field at 0, the new field becomes 3 and is stored
  /// again.
  /// </summary>
  private void buttonNew_Click(object sender, EventArgs e) {
    if (!this.buttonNew.Enabled || this.QuickFieldsBusy)
      return;
    this.ExecuteQuickFieldsAction(() => {
      this.BeforeNew?.Invoke(this, EventArgs.Empty);
      QuickStyleField quick = this.CreateQuickStyleField(this._style!);
      if (this.ShowQuickStyleFieldEditor(quick, this._forInput) != DialogResult.OK)
        return;
      this.EnsureQuickFieldsOrder();
      this.StoreQuickStyleField(quick);
      var node = this.addQuickStyleFieldToList(quick);
      this.EnsureQuickFieldsOrder();
      node.SelectNode(this.quickStyleFieldsTreeList);
      this.AfterNew?.Invoke(this, EventArgs.Empty);
    });
  }


  /// <summary>
  /// The editor works on a clone, so cancelling leaves the original untouched. The finally block
  /// refreshes the row even if Store throws, so the row then shows the in-memory values.
  /// </summary>
  private void buttonEdit_Click(object sender, EventArgs e) {
    if (!this.buttonEdit.Enabled || this.QuickFieldsBusy)
      return;
    var item = this.quickStyleFieldsTreeList.Selection[0];
    QuickStyleField originalQuick = (QuickStyleField)item.Tag;
    this.ExecuteQuickFieldsAction(() => {
      QuickStyleField work = (QuickStyleField)originalQuick.Clone();
      if (this.ShowQuickStyleFieldEditor(work, this._forInput) != DialogResult.OK)
        return;
      originalQuick.CopyFrom(work, AttributeMaterialization.Materialize);
      try {
        this.StoreQuickStyleField(originalQuick);
      } finally {
        updateQuickStyleFieldInList(item, originalQuick);
      }
    });
  }


  private void buttonDelete_Click(object sender, EventArgs e) {
    if (!this.buttonDelete.Enabled || this.QuickFieldsBusy)
      return;
    // The selection is copied before the confirmation, because removing nodes changes Selection
    // while it is being iterated.
    var items = this.quickStyleFieldsTreeList.Selection.ToArray();
    this.ExecuteQuickFieldsAction(() => {
      if (this.ConfirmQuickFieldDeletion() != DialogResult.Yes)
        return;
      // Each field is deleted before its node is removed; if one Delete throws, the fields already
      // handled are gone and the rest stay listed.
      foreach (var item in items) {
        QuickStyleField quick = (QuickStyleField)item.Tag;
        this.DeleteQuickStyleField(quick);
        this.quickStyleFieldsTreeList.Nodes.Remove(item);
      }
    });
  }


  /// <summary>
  /// Rebuilds the tree from _fieldItems and, when asked, restores selection and focus by field ID.
  /// For example, if IDs 3 and 7 were selected and 7 was focused, the new nodes for 3 and 7 are
  /// selected again and 7 gets focus.
  /// </summary>
  private void FillQuickFields(bool preserveSelection) {
    var selected = preserveSelection
        ? this.quickStyleFieldsTreeList.Selection.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>()
            .Select(n => ((QuickStyleField)n.Tag).ID).ToHashSet()
        : [];
    var focused = preserveSelection ? (this.quickStyleFieldsTreeList.FocusedNode?.Tag as QuickStyleField)?.ID : null;
    this.quickStyleFieldsTreeList.BeginUpdate();
    try {
      this.quickStyleFieldsTreeList.Nodes.Clear();
      foreach (var item in this._fieldItems)
        this.quickStyleFieldsTreeList.AppendNode(new object[] { item.Name, item.Type }, null, item.Field);
      this.quickStyleFieldsTreeList.ClearSelection();
      foreach (DevExpress.XtraTreeList.Nodes.TreeListNode node in this.quickStyleFieldsTreeList.Nodes) {
        if (selected.Contains(((QuickStyleField)node.Tag).ID))
          this.quickStyleFieldsTreeList.Selection.Add(node);
        if (((QuickStyleField)node.Tag).ID == focused)
          this.quickStyleFieldsTreeList.FocusedNode = node;
      }
    } finally {
      this.quickStyleFieldsTreeList.EndUpdate();
    }
    this.UpdateQuickFieldsMetrics();
  }


  /// <summary>
  /// Appends a single row without rebuilding the tree; the new node is returned so the caller can
  /// select it.
  /// </summary>
  private DevExpress.XtraTreeList.Nodes.TreeListNode addQuickStyleFieldToList(QuickStyleField quick) {
    var retval = this.quickStyleFieldsTreeList.AppendNode(new object[] { quick.Name, quick.UserReadableFieldType }, null, quick);
    this.UpdateQuickFieldsMetrics();
    return retval;
  }


  private static void updateQuickStyleFieldInList(DevExpress.XtraTreeList.Nodes.TreeListNode item, QuickStyleField quick) {
    item[0] = quick.Name;
    item[1] = quick.UserReadableFieldType;
    item.Tag = quick;
  }


  /// <summary>
  /// Fills the tree only the first time after a binding, and never while busy. It is called from
  /// Load, VisibleChanged and the end of Initialize.
  /// </summary>
  private void checkAndInitialize() {
    if (this._fieldsShown || !this._fieldsBound || this.QuickFieldsBusy)
      return;
    this._bindingFields = true;
    var owner = this.ObserveQuickFieldsOwner();
    try {
      this.FillQuickFields(false);
      this._fieldsShown = true;
    } finally {
      this.ReleaseQuickFieldsOwner(owner);
      this._bindingFields = false;
      this.UpdateUI();
    }
  }


  public bool AllowNew {
    get => this._AllowNew;
    set {
      if (this._AllowNew == value)
        return;
      this._AllowNew = value;
      this.UpdateUI();
    }
  }

  public bool AllowEdit {
    get => this._AllowEdit;
    set {
      if (this._AllowEdit == value)
        return;
      this._AllowEdit = value;
      this.UpdateUI();
    }
  }

  /// <summary>
  /// Before the tree is shown this counts the snapshot, so a hidden, bound control can still report
  /// whether it has rows.
  /// </summary>
  public bool HasRows => this._fieldsBound && (this._fieldsShown ? this.quickStyleFieldsTreeList.Nodes.Count > 0 : this._fieldItems.Length > 0);

  public event EventHandler? BeforeNew;
  public event EventHandler? AfterNew;


  /// <summary>
  /// Raised on internal events which should result in disabling or enabling of buttons
  /// </summary>
  public event EventHandler? ReallyNeedUpdateUI;


  /// <summary>
  /// Unlike the button handlers, which return silently when busy, rebinding during an operation
  /// throws.
  /// </summary>
  private void EnsureQuickFieldsIdle() {
    if (this.QuickFieldsBusy)
      throw new InvalidOperationException("Cannot change quick field ownership during an active operation.");
  }


  /// <summary>
  /// Preserve the selection only when the same style instance is rebound with the same forInput.
  /// The fields are read before any state is assigned, so an exception from ReadQuickStyleFields
  /// keeps the previous binding. If the tree has not been shown yet, only the snapshot is stored
  /// and the fill is left to checkAndInitialize.
  /// </summary>
  public void Initialize(QuickStyle style, bool forInput) {
    if (style is null)
      throw new ArgumentNullException(nameof(style));
    this.EnsureQuickFieldsIdle();
    this._bindingFields = true;
    var owner = this.ObserveQuickFieldsOwner();
    try {
      this.UpdateUI();
      var items = this.ReadQuickStyleFields(style, forInput).Select(f => (f, f.Name ?? string.Empty, f.UserReadableFieldType)).ToArray();
      var preserve = this._fieldsBound && ReferenceEquals(this._style, style) && this._forInput == forInput;
      this._style = style;
      this._forInput = forInput;
      this._fieldItems = items;
      this._fieldsBound = true;
      this._forceFieldOrderSync = false;
      if (this._fieldsShown)
        this.FillQuickFields(preserve);
    } finally {
      this.ReleaseQuickFieldsOwner(owner);
      this._bindingFields = false;
      this.UpdateUI();
    }
    // Load and VisibleChanged will not fire again for a control that is already visible, so the
    // first fill happens here instead.
    if (this.IsHandleCreated && this.Visible)
      this.checkAndInitialize();
  }

  protected override void Dispose(bool disposing) {
    if (disposing && components != null) {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  private void InitializeComponent() {
    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickStyleFieldsControl));
    this.buttonEdit = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
    this.buttonDelete = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
    this.buttonNew = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
    this.buttonMoveDown = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
    this.buttonMoveUp = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
    this.quickStyleFieldsTreeList = new SybeNix.Main.Helper.ExtendedTree.ExtendedTreeListControl();
    this.nameTreeListColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
    this.typeTreeListColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
    this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
    ((System.ComponentModel.ISupportInitialize)(this.quickStyleFieldsTreeList)).BeginInit();
    ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
    this.SuspendLayout();
    // 
    // buttonEdit
    // 
    resources.ApplyResources(this.buttonEdit, "buttonEdit");
    this.buttonEdit.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonEdit.Appearance.Font");
    this.buttonEdit.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonEdit.Appearance.GradientMode");
    this.buttonEdit.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonEdit.Appearance.Image");
    this.buttonEdit.Appearance.Options.UseFont = true;
    this.buttonEdit.Name = "buttonEdit";
    this.buttonEdit.WantDrawFocusRectangle = true;
    this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
    // 
    // buttonDelete
    // 
    resources.ApplyResources(this.buttonDelete, "buttonDelete");
    this.buttonDelete.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonDelete.Appearance.Font");
    this.buttonDelete.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonDelete.Appearance.GradientMode");
    this.buttonDelete.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonDelete.Appearance.Image");
    this.buttonDelete.Appearance.Options.UseFont = true;
    this.buttonDelete.Name = "buttonDelete";
    this.buttonDelete.WantDrawFocusRectangle = true;
    this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
    // 
    // buttonNew
    // 
    resources.ApplyResources(this.buttonNew, "buttonNew");
    this.buttonNew.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonNew.Appearance.Font");
    this.buttonNew.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonNew.Appearance.GradientMode");
    this.buttonNew.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonNew.Appearance.Image");
    this.buttonNew.Appearance.Options.UseFont = true;
    this.buttonNew.Name = "buttonNew";
    this.buttonNew.WantDrawFocusRectangle = true;
    this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
    // 
    // buttonMoveDown
    // 
    resources.ApplyResources(this.buttonMoveDown, "buttonMoveDown");
    this.buttonMoveDown.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonMoveDown.Appearance.Font");
    this.buttonMoveDown.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonMoveDown.Appearance.GradientMode");
    this.buttonMoveDown.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonMoveDown.Appearance.Image");
    this.buttonMoveDown.Appearance.Options.UseFont = true;
    this.buttonMoveDown.Name = "buttonMoveDown";
    this.buttonMoveDown.WantDrawFocusRectangle = true;
    this.buttonMoveDown.Click += new System.EventHandler(this.buttonMoveDown_Click);
    // 
    // buttonMoveUp
    // 
    resources.ApplyResources(this.buttonMoveUp, "buttonMoveUp");
    this.buttonMoveUp.Appearance.Font = (System.Drawing.Font)resources.GetObject("buttonMoveUp.Appearance.Font");
    this.buttonMoveUp.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("buttonMoveUp.Appearance.GradientMode");
    this.buttonMoveUp.Appearance.Image = (System.Drawing.Image)resources.GetObject("buttonMoveUp.Appearance.Image");
    this.buttonMoveUp.Appearance.Options.UseFont = true;
    this.buttonMoveUp.Name = "buttonMoveUp";
    this.buttonMoveUp.WantDrawFocusRectangle = true;
    this.buttonMoveUp.Click += new System.EventHandler(this.buttonMoveUp_Click);
    // 
    // quickStyleFieldsTreeList
    // 
    resources.ApplyResources(this.quickStyleFieldsTreeList, "quickStyleFieldsTreeList");
    this.quickStyleFieldsTreeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.nameTreeListColumn,
            this.typeTreeListColumn});
    this.quickStyleFieldsTreeList.Name = "quickStyleFieldsTreeList";
    this.quickStyleFieldsTreeList.OptionsBehavior.Editable = false;
    this.quickStyleFieldsTreeList.OptionsLayout.AddNewColumns = false;
    this.quickStyleFieldsTreeList.OptionsMenu.EnableColumnMenu = false;
    this.quickStyleFieldsTreeList.OptionsMenu.EnableFooterMenu = false;
    this.quickStyleFieldsTreeList.OptionsSelection.EnableAppearanceFocusedCell = false;
    this.quickStyleFieldsTreeList.OptionsView.ShowButtons = false;
    this.quickStyleFieldsTreeList.OptionsView.ShowIndicator = false;
    this.quickStyleFieldsTreeList.OptionsView.ShowRoot = false;
    this.quickStyleFieldsTreeList.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit1});
    this.quickStyleFieldsTreeList.TreeLevelWidth = 12;
    this.quickStyleFieldsTreeList.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.Solid;
    this.quickStyleFieldsTreeList.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.quickStyleFieldsTreeList_FocusedNodeChanged);
    this.quickStyleFieldsTreeList.SelectionChanged += new EventHandler(this.quickStyleFieldsTreeList_SelectionChanged);
    this.quickStyleFieldsTreeList.DoubleClick += new System.EventHandler(this.quickStyleFieldsListView_DoubleClick);
    // 
    // nameTreeListColumn
    // 
    resources.ApplyResources(this.nameTreeListColumn, "nameTreeListColumn");
    this.nameTreeListColumn.FieldName = "Name";
    this.nameTreeListColumn.Name = "nameTreeListColumn";
    this.nameTreeListColumn.OptionsColumn.AllowEdit = false;
    this.nameTreeListColumn.OptionsColumn.AllowFocus = false;
    this.nameTreeListColumn.OptionsColumn.AllowSort = false;
    // 
    // typeTreeListColumn
    // 
    resources.ApplyResources(this.typeTreeListColumn, "typeTreeListColumn");
    this.typeTreeListColumn.FieldName = "Type";
    this.typeTreeListColumn.Name = "typeTreeListColumn";
    this.typeTreeListColumn.OptionsColumn.AllowEdit = false;
    this.typeTreeListColumn.OptionsColumn.AllowFocus = false;
    this.typeTreeListColumn.OptionsColumn.AllowSort = false;
    // 
    // repositoryItemCheckEdit1
    // 
    resources.ApplyResources(this.repositoryItemCheckEdit1, "repositoryItemCheckEdit1");
    this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
    // 
    // QuickStyleFieldsControl
    // 
    resources.ApplyResources(this, "$this");
    this.Appearance.Font = (System.Drawing.Font)resources.GetObject("QuickStyleFieldsControl.Appearance.Font");
    this.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)resources.GetObject("QuickStyleFieldsControl.Appearance.GradientMode");
    this.Appearance.Image = (System.Drawing.Image)resources.GetObject("QuickStyleFieldsControl.Appearance.Image");
    this.Appearance.Options.UseFont = true;
    this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
    this.Controls.Add(this.quickStyleFieldsTreeList);
    this.Controls.Add(this.buttonEdit);
    this.Controls.Add(this.buttonMoveUp);
    this.Controls.Add(this.buttonMoveDown);
    this.Controls.Add(this.buttonDelete);
    this.Controls.Add(this.buttonNew);
    this.Name = "QuickStyleFieldsControl";
    this.Load += new System.EventHandler(this.QuickStyleFieldsControl_Load);
    this.VisibleChanged += new System.EventHandler(this.QuickStyleFieldsControl_VisibleChanged);
    ((System.ComponentModel.ISupportInitialize)(this.quickStyleFieldsTreeList)).EndInit();
    ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
    this.ResumeLayout(false);

  }

  private void quickStyleFieldsListView_DoubleClick(object sender, EventArgs e) {
    // Clicking the Edit button applies its own enabled and busy checks, so a double-click on a
    // multi-selection does nothing.
    if (this.quickStyleFieldsTreeList.Selection.Count > 0)
      this.buttonEdit.PerformClick();
  }

  private void QuickStyleFieldsControl_Load(object sender, EventArgs e) {
    this.checkAndInitialize();
    this.UpdateQuickFieldsMetrics();
    this.UpdateUI();
  }

  private void QuickStyleFieldsControl_VisibleChanged(object sender, EventArgs e) {
    // Design-time visibility changes are skipped so the designer never binds or fills the tree.
    if (!this.DesignMode && this.Visible) {
      this.checkAndInitialize();
      this.UpdateUI();
    }
  }

  private void quickStyleFieldsTreeList_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e) {
    this.UpdateUI();
  }

  private void quickStyleFieldsTreeList_SelectionChanged(object sender, EventArgs e) {
    this.UpdateUI();
  }
  /// <summary>
  /// Moves the tree and the side action panel into a table panel. The tree comes first in tab
  /// order, and the buttons are renumbered in panel order. Both columns use a read-only wrapping
  /// memo editor so long names wrap, and AutoNodeHeight grows the rows to fit. The widths 55 and 45
  /// act as relative weights, since AutoWidth stretches the columns to fill the tree.
  /// </summary>
  private void InitializeQuickFieldsLayout() {
    this.fieldsTablePanel = PresetLayout.Content(this, nameof(this.fieldsTablePanel), 0);
    this.fieldsTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1F));
    this.fieldsTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100F));
    DialogTableLayout.AddCell(this.fieldsTablePanel, this.quickStyleFieldsTreeList, 0, 0,
      new Padding(0, 0, 7, 0));
    this._quickFieldsActions = PresetLayout.SideActions("quickFieldsActions",
      [this.buttonNew, this.buttonEdit, this.buttonDelete], [this.buttonMoveUp, this.buttonMoveDown]);
    this.fieldsTablePanel.Controls.Add(this._quickFieldsActions);
    this.fieldsTablePanel.SetCell(this._quickFieldsActions, 0, 1);
    this.fieldsTablePanel.TabIndex = this.quickStyleFieldsTreeList.TabIndex = 0;
    this._quickFieldsActions.TabIndex = 1;
    this._quickFieldsActions.TabStop = false;
    this.quickStyleFieldsTreeList.OptionsNavigation.UseTabKey = false;
    this.quickStyleFieldsTreeList.OptionsSelection.MultiSelect = true;
    this.quickStyleFieldsTreeList.OptionsBehavior.AutoNodeHeight = true;
    this.quickStyleFieldsTreeList.OptionsView.AutoWidth = true;
    this.quickStyleFieldsTreeList.OptionsView.ColumnHeaderAutoHeight = DevExpress.Utils.DefaultBoolean.True;
    var wrappedText = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit {
      Name = "quickFieldsWrappedText", ReadOnly = true, WordWrap = true
    };
    this.quickStyleFieldsTreeList.RepositoryItems.Add(wrappedText);
    this.nameTreeListColumn.ColumnEdit = this.typeTreeListColumn.ColumnEdit = wrappedText;
    this.nameTreeListColumn.OptionsColumn.AllowSort = this.typeTreeListColumn.OptionsColumn.AllowSort = false;
    this.nameTreeListColumn.Width = 55;
    this.typeTreeListColumn.Width = 45;
    var order = 0;
    foreach (Control control in this._quickFieldsActions.Controls) {
      control.TabIndex = order++;
      // Button text affects the width of the action column, so each text change triggers a new
      // measurement.
      control.TextChanged += (_, _) => this.UpdateQuickFieldsMetrics();
    }
    this.quickStyleFieldsTreeList.HandleCreated += (_, _) => this.UpdateQuickFieldsMetrics();
    this.SizeChanged += (_, _) => this.UpdateQuickFieldsMetrics();
    this.UpdateQuickFieldsMetrics();
  }


  /// <summary>
  /// The first part reapplies fonts, wrapping, padding and minimum button sizes in device units
  /// each time it is called. The second part is queued with BeginInvoke, which needs a window
  /// handle, so that MinimumSize is computed after the side panel has been laid out again.
  /// </summary>
  private void UpdateQuickFieldsMetrics() {
    if (this.fieldsTablePanel is null || this.IsDisposed || this.Disposing)
      return;
    this.quickStyleFieldsTreeList.Font = this.Font;
    foreach (var appearance in new[] {
      this.quickStyleFieldsTreeList.Appearance.Row, this.quickStyleFieldsTreeList.Appearance.FocusedRow,
      this.quickStyleFieldsTreeList.Appearance.SelectedRow, this.quickStyleFieldsTreeList.Appearance.HeaderPanel,
      this.quickStyleFieldsTreeList.Appearance.EvenRow, this.quickStyleFieldsTreeList.Appearance.OddRow
    }) {
      appearance.Font = this.Font;
      appearance.Options.UseFont = true;
      appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
      appearance.Options.UseTextOptions = true;
    }
    foreach (DevExpress.XtraEditors.SimpleButton button in this._quickFieldsActions.Controls) {
      button.Font = this.Font;
      button.Appearance.Font = this.Font;
      button.Appearance.Options.UseFont = true;
      button.Padding = new Padding(this.LogicalToDeviceUnits(12), 0, this.LogicalToDeviceUnits(12), 0);
      button.MinimumSize = this.LogicalToDeviceUnits(new Size(75, 28));
      // Clears any maximum size so buttons can grow with longer text or a larger font.
      button.MaximumSize = Size.Empty;
    }
    this.quickStyleFieldsTreeList.Margin = new Padding(0, 0, this.LogicalToDeviceUnits(7), 0);
    PresetLayout.RefreshSideActions(this.fieldsTablePanel, this._quickFieldsActions);
    if (this._fieldsMetricsQueued || this._measuringFields || !this.IsHandleCreated)
      return;
    this._fieldsMetricsQueued = true;
    this.BeginInvoke(() => {
      this._fieldsMetricsQueued = false;
      if (this.IsDisposed || this.Disposing)
        return;
      this._measuringFields = true;
      try {
        PresetLayout.RefreshSideActions(this.fieldsTablePanel, this._quickFieldsActions);
        // Setting MinimumSize can raise SizeChanged and so call this method again;
        // _measuringFields keeps that call from queuing another pass.
        this.MinimumSize = this.FieldsMinimum();
      } finally {
        this._measuringFields = false;
      }
    });
  }

  /// <summary>
  /// Width is 240 logical units for the tree, plus the 7-unit gap, plus the action column. Height
  /// is at least five text lines plus 20 units. For example, at 96 DPI with a 15-pixel font,
  /// 5*15+20 gives 95, so an action panel 180 pixels high wins.
  /// </summary>
  private Size FieldsMinimum() {
    var actions = this._quickFieldsActions.GetPreferredSize(Size.Empty);
    return new Size(
      this.LogicalToDeviceUnits(240) + this.LogicalToDeviceUnits(7) + this._quickFieldsActions.ColumnWidth,
      Math.Max(actions.Height, this.Font.Height * 5 + this.LogicalToDeviceUnits(20)));
  }
  /// <summary>
  /// The width argument is ignored; the minimum does not depend on it.
  /// </summary>
  internal Size GetEditorMinimumSize(int width) => this.FieldsMinimum();
  protected override void OnFontChanged(EventArgs e) {
    base.OnFontChanged(e);
    this.UpdateQuickFieldsMetrics();
  }
  protected override void OnDpiChangedAfterParent(EventArgs e) {
    base.OnDpiChangedAfterParent(e);
    this.UpdateQuickFieldsMetrics();
  }

  /// <summary>
  /// Enabled only when exactly one row is selected and it is not the first row, so Selection[0]
  /// exists.
  /// </summary>
  private void buttonMoveUp_Click(object sender, EventArgs e) {
    if (!this.buttonMoveUp.Enabled || this.QuickFieldsBusy)
      return;
    var item = this.quickStyleFieldsTreeList.Selection[0];
    this.MoveQuickField(() => this.quickStyleFieldsTreeList.MoveItemUpByOne(item));
  }

  private void buttonMoveDown_Click(object sender, EventArgs e) {
    if (!this.buttonMoveDown.Enabled || this.QuickFieldsBusy)
      return;
    var item = this.quickStyleFieldsTreeList.Selection[0];
    this.MoveQuickField(() => this.quickStyleFieldsTreeList.MoveItemDownByOne(item));
  }
  /// <summary>
  /// The node order is captured before the move. If normalizing or moving throws, the old order is
  /// restored and a full renumbering is forced for the next normalization, then the exception is
  /// passed on.
  /// </summary>
  private void MoveQuickField(Action move) {
    var originalNodes = this.quickStyleFieldsTreeList.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().ToArray();
    this.ExecuteQuickFieldsAction(() => {
      try {
        this.EnsureQuickFieldsOrder();
        move();
        this.EnsureQuickFieldsOrder();
      } catch {
        this._forceFieldOrderSync = true;
        for (var i = 0; i < originalNodes.Length; i++)
          this.quickStyleFieldsTreeList.SetNodeIndex(originalNodes[i], i);
        throw;
      }
    });
  }

  /// <summary>
  /// Walks the rows in order so that positions end up strictly increasing, and stores only the
  /// values it changes. For example, 0, 0, 5, 3 becomes 0, 1, 5, 6, with the second and fourth
  /// stored. When the force flag is set, every row is rewritten as 0, 1, 2, 3 and stored.
  /// </summary>
  private void EnsureQuickFieldsOrder() {
    var previous = -1;
    foreach (DevExpress.XtraTreeList.Nodes.TreeListNode node in this.quickStyleFieldsTreeList.Nodes) {
      var quick = (QuickStyleField)node.Tag!;
      var current = quick.OrderPosition;
      var normalized = this._forceFieldOrderSync || current <= previous ? previous + 1 : current;
      if (this._forceFieldOrderSync || normalized != current) {
        quick.OrderPosition = normalized;
        try {
          this.StoreQuickFieldOrderPosition(quick);
        } catch {
          quick.OrderPosition = current;
          this._forceFieldOrderSync = true;
          throw;
        }
      }
      previous = normalized;
    }
    // Cleared only after a whole pass has finished without an exception.
    this._forceFieldOrderSync = false;
  }
  /// <summary>
  /// The virtual members below are the only places that read, create, edit, store or delete fields,
  /// so subclasses can replace that persistence.
  /// </summary>
  protected virtual IEnumerable<QuickStyleField> ReadQuickStyleFields(QuickStyle style, bool forInput) =>
    style.Fields.Where(x => forInput == x.IsForInput);
  protected virtual QuickStyleField CreateQuickStyleField(QuickStyle style) {
    var quick = style.Project.QuickManager.CreateNewQuickStyleField();
    quick.QuickStyle = style;
    return quick;
  }
  protected virtual DialogResult ShowQuickStyleFieldEditor(QuickStyleField quick, bool forInput) {
    using QuickStyleFieldEditForm form = new QuickStyleFieldEditForm();
    form.Initialize(quick, forInput);
    return form.ShowDialog(this);
  }
  /// <summary>
  /// The position is stored synchronously, so a failure surfaces as an exception inside
  /// EnsureQuickFieldsOrder.
  /// </summary>
  protected virtual void StoreQuickFieldOrderPosition(QuickStyleField field) => ((IOrderPosition)field).StoreOrderPosition(
    new OrderPositionStoreInformation { ThreadPoolManager = ThreadPoolManager.Instance, AsynchronousMode = AsynchronousMode.Synchronous });
  protected virtual void StoreQuickStyleField(QuickStyleField quick) => quick.Store(null);
  protected virtual void DeleteQuickStyleField(QuickStyleField quick) => quick.Delete();
  /// <summary>
  /// The default button is the second one (No), so pressing Enter does not delete.
  /// </summary>
  protected virtual DialogResult ConfirmQuickFieldDeletion() => MyMessageBox.Show(new MyMessageBoxInformation {
    Owner = this, Text = Resources.ConfirmDeleteQuickStyleFields, Caption = AppVersionInfo.AppName,
    Buttons = MessageBoxButtons.YesNo, Icon = MessageBoxIcon.Question, DefaultButton = MessageBoxDefaultButton.Button2
  }.SetButtonText(DialogResult.Yes, Resources.SR_Delete).SetButtonText(DialogResult.No, Resources.SR_Cancel));

  public override void UpdateUI() {
    // The tree check covers calls made before InitializeComponent has created the controls.
    if (this._inside || this.IsDisposed || this.Disposing || this.quickStyleFieldsTreeList == null)
      return;
    this._inside = true;
    try {
      base.UpdateUI();
      var available = this._fieldsBound && !this.QuickFieldsBusy;
      this.quickStyleFieldsTreeList.Enabled = available;
      // TotalNodeCount counts every node; this list only has root nodes, so that is the row count.
      int nodeCount = this.quickStyleFieldsTreeList.TotalNodeCount;
      this.buttonEdit.Enabled = available && this.AllowEdit && this.quickStyleFieldsTreeList.Selection.Count == 1;
      this.buttonNew.Enabled = available && this.AllowNew;
      this.buttonDelete.Enabled = available && this.quickStyleFieldsTreeList.Selection.Count > 0;
      this.buttonMoveUp.Enabled = available && this.AllowEdit && this.quickStyleFieldsTreeList.Selection.Count == 1 && this.quickStyleFieldsTreeList.Selection[0].GetIndex(this.quickStyleFieldsTreeList) > 0;
      // Move Down is enabled only when the single selected row is not the last one.
      this.buttonMoveDown.Enabled = available && this.AllowEdit && this.quickStyleFieldsTreeList.Selection.Count == 1 && this.quickStyleFieldsTreeList.Selection[0].GetIndex(this.quickStyleFieldsTreeList) < nodeCount - 1;
      this.ReallyNeedUpdateUI?.Invoke(this, EventArgs.Empty);
    } finally {
      this._inside = false;
    }
  }

  /// <summary>
  /// Returns silently when unbound or busy. The first UpdateUI disables the tree and buttons while
  /// a modal dialog or a store is running.
  /// </summary>
  private void ExecuteQuickFieldsAction(Action action) {
    if (!this._fieldsBound || this.QuickFieldsBusy)
      return;
    this._actingFields = true;
    var owner = this.ObserveQuickFieldsOwner();
    try {
      this.UpdateUI();
      action();
    } finally {
      this.ReleaseQuickFieldsOwner(owner);
      this._actingFields = false;
      this.UpdateUI();
    }
  }

  /// <summary>
  /// Subscribes to the closing of the form that hosts this control, so it cannot close
  /// mid-operation; the form is returned for the matching release.
  /// </summary>
  private Form? ObserveQuickFieldsOwner() {
    var owner = this.FindForm();
    if (owner is not null)
      owner.FormClosing += this.PreventQuickFieldsOwnerClose;
    return owner;
  }

  private void ReleaseQuickFieldsOwner(Form? owner) {
    if (owner is not null)
      owner.FormClosing -= this.PreventQuickFieldsOwnerClose;
  }

  /// <summary>
  /// Cancels every close attempt while it is subscribed, between ObserveQuickFieldsOwner and
  /// ReleaseQuickFieldsOwner.
  /// </summary>
  private void PreventQuickFieldsOwnerClose(object? sender, FormClosingEventArgs e) => e.Cancel = true;
}
