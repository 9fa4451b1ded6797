/*
 * Lists the effective attributes of one attribute-aware database object in a grouped grid and lets
 * the user add, edit and delete them and view where each one comes from. Initialize binds the
 * parent object and an optional promoted-attributes control, and the grid is filled lazily through
 * checkAndInitialize on load, on becoming visible, or right away if the control is already shown.
 * Each change follows the same sequence: UpdateUI re-checks whether the button is enabled, a
 * dialog runs, BeforeNew is raised, and the store or delete runs through PerformMutation. The New
 * menu is then cleared, the grid is refilled and UpdateUI runs again. The New drop-down is rebuilt
 * from the default attribute style's fields each time it opens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using ExtendedControlsLibrary;

using ExtendedControlsLibrary.Specialized.MessageBox;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.Main.Attributes {
    /// <summary>
    ///   Propose of this Control is to create a clear separation of
    ///   view (VID) and controllogic (this class), so design may be done using the VisualStudio designer.
    /// </summary>
    public partial class AttributesControl : ExtendedUserControlBase {
        /// <summary>
        /// The object whose cumulated effective attributes are shown. Initialize sets it together
        /// with _elementToEdit, so the two are always the same instance.
        /// </summary>
        private IAttributeAware? _attributeParent;
        /// <summary>
        /// The same object as _attributeParent, cast to DBObjectBase. Its Hash, ID and writability
        /// decide whether an attribute is own or inherited and which buttons are enabled.
        /// </summary>
        private DBObjectBase? _elementToEdit;
        /// <summary>
        /// Optional companion control whose Stored event forces a full reload of the grid.
        /// DisconnectPromotedAttributes unsubscribes it before it is replaced and on dispose.
        /// </summary>
        private PromotedAttributesControl? _promotedAttributesControl;
        /// <summary>
        /// When true, promoted style fields are left out of the New menu.
        /// </summary>
        private bool _formSupportsPromotedAttributes;
        /// <summary>
        /// Lets checkAndInitialize fill the grid once. Initialize and a promoted store reset it to
        /// force a reload.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Remembers the last grid width so that a height-only resize does not trigger a layout
        /// pass.
        /// </summary>
        private int _lastGridWidth;
        private bool _allowNew;
        private bool _allowEdit;
        /// <summary>
        /// Created in code by InitializeProvenanceButton rather than by the designer. The null
        /// checks in UpdateUI and RefreshProvenanceSummary cover calls made before it exists.
        /// </summary>
        private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton? _provenanceButton;
        private DevExpress.XtraEditors.LabelControl? _provenanceSummary;

        /// <summary>
        /// When set, receives every store or delete as an action and decides how to run it. The
        /// change only happens if the handler invokes that action.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action<Action>? MutationHandler { get; set; }

        /// <summary>
        /// Without a handler, the mutation runs directly on the UI thread.
        /// </summary>
        private void PerformMutation(Action action) {
            if (MutationHandler != null) {
                MutationHandler(action);
            } else {
                action();
            }
        }

        /// <summary>
        /// UpdateUI runs first so the enabled state reflects the current selection. This matters
        /// when PerformClick or a double-click reaches this handler.
        /// </summary>
        private void buttonEdit_Click(object sender, EventArgs e) {
            UpdateUI();
            if (!buttonEdit.Enabled) {
                return;
            }

            // Single cannot fail here, because buttonEdit is enabled only when exactly one row is
            // selected.
            var originalAttribute = SelectedAttributes().Single();
            // The dialog edits a clone, so cancelling leaves the row object shown in the grid
            // untouched.
            var attribute = (Attribute)originalAttribute.Clone();

            // A differing ObjectHash marks an attribute inherited from another object. The flag is
            // taken before editing, while the original still points at its source.
            var isEntailedAttribute = originalAttribute.ObjectHash != _elementToEdit.Hash;

            var editResult = EditAttribute(attribute);
            if (editResult != DialogResult.OK) {
                return;
            }

            // OK without any change stores nothing, and BeforeNew is not raised.
            if (attribute.HasSameContent(originalAttribute)) {
                return; //attribute was not modified -> no store required
            }

            OnBeforeNew(EventArgs.Empty);
            PerformMutation(() => {
                originalAttribute.CopyFrom(attribute);
                // For an inherited attribute, clearing both IDs and re-pointing Object makes Store
                // write a new record on this element instead of overwriting the source.
                if (isEntailedAttribute) {
                    // dont overwrite the object, write a new entry on self!
                    originalAttribute.ResetID();
                    originalAttribute.ResetUniqueID();
                    originalAttribute.Object = _attributeParent;
                }
                originalAttribute.Store();
            });
            // The New menu is cleared because a field limited to one instance may now be taken.
            // The menu is rebuilt on its next opening.
            ClearNewMenu();
            refillGrid();
            UpdateUI();
        }

        private void buttonDelete_Click(object sender, EventArgs e) {
            UpdateUI();
            if (!buttonDelete.Enabled) {
                return;
            }

            // Selected inherited attributes are skipped here; only attributes stored on this
            // element are deleted. The button is enabled if at least one such attribute is
            // selected.
            var attributes = SelectedAttributes().Where(IsOwnAttribute).ToArray();

            // The dialog defaults to No, so pressing Enter does not delete.
            var buttonDeleteResult = ConfirmDeleteAttributes();
            if (buttonDeleteResult != DialogResult.Yes) {
                return;
            }

            OnBeforeNew(EventArgs.Empty);
            PerformMutation(() => {
                // remove all items
                foreach (Attribute attribute in attributes) {
                    attribute.Delete();
                }
            });
            ClearNewMenu();
            refillGrid();
            UpdateUI();
        }

        private void newContextMenuAdd_Click(object? sender, ItemClickEventArgs e) {
            UpdateUI();
            // Items from an older build of the menu, or the disabled "nothing left" placeholder,
            // do not create anything.
            if (!buttonNew.Enabled || !_newMenuItems.Contains(e.Item) || !e.Item.Enabled) {
                return;
            }

            var attribute = CreateAttribute();
            attribute.Parent = _attributeParent;
            // The Standard entry has a null Tag, so its attribute gets no style field.
            if (e.Item.Tag is AttributeStyleField field) {
                attribute.AttributeStyleField = field;
            }

            DialogResult editResult = EditAttribute(attribute);
            if (editResult != DialogResult.OK) {
                return;
            }

            OnBeforeNew(EventArgs.Empty);
            PerformMutation(() => {
                attribute.Store();
            });
            ClearNewMenu();
            refillGrid();
            UpdateUI();
            // AfterNew is raised only on this path, after the store and the grid refresh; editing
            // and deleting never raise it.
            OnAfterNew(EventArgs.Empty);
        }

        protected virtual IEnumerable<Attribute> GetEffectiveAttributes() {
            // Returns an empty set when there is no parent or it has no attribute collection.
            // ToArray takes a snapshot for the grid.
            return _attributeParent?.CumulatedEffectiveAttributes?.ToArray() ?? Array.Empty<Attribute>();
        }

        protected virtual AttributeStyle? GetDefaultAttributeStyle() {
            // Assumes a parent is set. It is reached only from the menu opening, which returns
            // early unless buttonNew is enabled, and that requires a non-empty element.
            return _attributeParent.EffectiveDefaultAttributeStyleForThisElement;
        }

        protected virtual IEnumerable<AttributeStyleField> GetAttributeStyleFields(AttributeStyle style) {
            return style.Fields;
        }

        protected virtual Attribute CreateAttribute() {
            return MainHost.Current.CurrentProject.AttributeManager.CreateNewAttribute();
        }

        protected virtual DialogResult EditAttribute(Attribute attribute) {
            // The modal form is disposed as soon as its result is read.
            using (var editform = new AttributeEditForm()) {
                editform.Initialize(_elementToEdit, attribute);
                return editform.ShowDialog(this);
            }
        }

        protected virtual DialogResult ConfirmDeleteAttributes() {
            return MyMessageBox.Show(new MyMessageBoxInformation {
                Owner = this,
                Text = Resources.SR_AttributesControl_buttonDeleteClick_DoYouReallyWantToDeleteTheSelectedAttributes,
                Caption = AppVersionInfo.AppName,
                Buttons = System.Windows.Forms.MessageBoxButtons.YesNo,
                Icon = System.Windows.Forms.MessageBoxIcon.Question,
                DefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button2,
            }.SetButtonText(DialogResult.Yes, Resources.SR_Delete).SetButtonText(DialogResult.No, Resources.SR_Cancel));
        }

        public AttributesControl() {
            InitializeComponent();
            // Must follow InitializeComponent, because it copies buttonEdit.MinimumSize and adds
            // rows to the designer's table panels.
            InitializeProvenanceButton();

            // The best width of the Entail column depends on DPI and font, so it is recomputed
            // when either changes.
            DpiChangedAfterParent += (_, _) => FitEntailColumn();
            FontChanged += (_, _) => FitEntailColumn();
            attributesGridControl.SizeChanged += (_, _) => {
                if (_lastGridWidth == attributesGridControl.Width) {
                    return;
                }

                _lastGridWidth = attributesGridControl.Width;
                attributesGridView.LayoutChanged();
            };

            // Both setters call UpdateUI. With no element set yet, every action button stays
            // disabled.
            AllowNew = true;
            AllowEdit = true;
        }

        /// <summary>
        /// DataRowCount counts attribute rows only, not the category group rows.
        /// </summary>
        public int AttributeCount => attributesGridView.DataRowCount;

        ///<summary>
        ///Button new is available
        ///</summary>
        public bool AllowNew {
            get => _allowNew;
            set {
                _allowNew = value;
                UpdateUI();
            }
        }

        ///<summary>
        ///Edit and Delete is available
        ///</summary>
        public bool AllowEdit {
            get => _allowEdit;
            set {
                _allowEdit = value;
                UpdateUI();
            }
        }

        /// <summary>
        /// Occurs before new attributes are edited
        /// </summary>
        public event EventHandler? BeforeNew;

        /// <summary>
        /// Occurs when new attributes was edited
        /// </summary>
        public event EventHandler? NeedUpdateAttachmentCount;

        /// <summary>
        /// Occurs when new attributes was edited and store was executed (Cancel does not raise)
        /// </summary>
        public event EventHandler? AfterNew;

        private void OnBeforeNew(EventArgs args) {
            BeforeNew?.Invoke(this, args);
        }

        private void OnAfterNew(EventArgs args) {
            // If anyone listens for attachment counts, the grid is loaded first. When it is
            // already initialized, checkAndInitialize does nothing.
            if (NeedUpdateAttachmentCount != null) {
                checkAndInitialize();
                NeedUpdateAttachmentCount.Invoke(this, EventArgs.Empty);
            }
            AfterNew?.Invoke(this, args);
        }

        public void Initialize(IAttributeAware attributeParent, PromotedAttributesControl? promotedAttributesControl, bool formSupportsPromotedAttributes) {
            // Unsubscribing the previous promoted control first stops repeated Initialize calls
            // from stacking Stored handlers.
            DisconnectPromotedAttributes();
            ClearNewMenu();
            // The cast throws if the given parent is not a DBObjectBase.
            _elementToEdit = (DBObjectBase)attributeParent;
            _attributeParent = attributeParent;
            _formSupportsPromotedAttributes = formSupportsPromotedAttributes;

            _initialized = false;
            // Old rows are dropped at once. The new ones load now only if the control is shown;
            // otherwise Load or VisibleChanged loads them later.
            attributesGridControl.DataSource = null;
            _promotedAttributesControl = promotedAttributesControl;
            if (_promotedAttributesControl != null) {
                _promotedAttributesControl.Stored += promotedAttributesControl_Stored;
            }

            if (IsHandleCreated && Visible) {
                checkAndInitialize();
            }

            UpdateUI();
        }

        private void DisconnectPromotedAttributes() {
            if (_promotedAttributesControl != null) {
                _promotedAttributesControl.Stored -= promotedAttributesControl_Stored;
            }

            _promotedAttributesControl = null;
        }

        private void promotedAttributesControl_Stored(object? sender, EventArgs e) {
            // The promoted dialog may have added or changed attributes, so the guard is reset to
            // force a refill.
            ClearNewMenu();
            _initialized = false;
            checkAndInitialize();
            UpdateUI();
        }

        public override void UpdateUI() {
            base.UpdateUI();
            bool controlsAreWritable = _elementToEdit != null && ControlsAreWritable(_elementToEdit);
            var selectedAttributes = SelectedAttributes();
            if (_provenanceButton != null)
                _provenanceButton.Enabled = selectedAttributes.Length == 1;
            RefreshProvenanceSummary(selectedAttributes);

            buttonEdit.Enabled = controlsAreWritable && AllowEdit && selectedAttributes.Length == 1;
            // New does not depend on the selection, only on a non-empty writable element.
            buttonNew.Enabled = controlsAreWritable && AllowNew && !DBObjectBase.IsNullOrEmpty(_elementToEdit);
            buttonDelete.Enabled = controlsAreWritable && AllowEdit
                                   && selectedAttributes.Any(IsOwnAttribute);
        }

        private bool IsOwnAttribute(Attribute attribute) {
            // Own means stored on this element: matching ObjectID and ObjectType. Attributes
            // inherited from other objects fail this test and cannot be deleted here.
            return _elementToEdit != null && attribute.ObjectID == _elementToEdit.ID && attribute.ObjectType == _attributeParent.Type;
        }

        private void AttributesControl_Load(object? sender, EventArgs e) {
            if (DesignModeHelper.IsDesignMode) {
                return;
            }

            checkAndInitialize();
            FitEntailColumn();
            UpdateUI();

            // Deferred until queued messages have run, so the grid recalculates its auto row
            // heights at its final size. The disposal check covers a control closed before the
            // callback runs.
            BeginInvoke(() => {
                if (IsDisposed || Disposing) {
                    return;
                }

                attributesGridView.LayoutChanged();
            });
        }

        private void AttributesControl_VisibleChanged(object? sender, EventArgs e) {
            if (DesignModeHelper.IsDesignMode) {
                return;
            }

            if (Visible) {
                checkAndInitialize();
                UpdateUI();
            }
        }

        /// <summary>
        /// The lower bound is 80 logical pixels scaled to the current DPI. At 150% that is 120
        /// pixels, and a wider best fit for the content wins.
        /// </summary>
        private void FitEntailColumn() {
            // LogicalToDeviceUnits and the grid measurement need a created handle, so this returns
            // until one exists.
            if (!IsHandleCreated) {
                return;
            }

            gridColumn3.Width = Math.Max(LogicalToDeviceUnits(80), attributesGridView.CalcColumnBestWidth(gridColumn3));
        }

        private void checkAndInitialize() {
            // No parent means nothing to load. The flag stays false so a later Initialize can
            // still fill the grid.
            if (_initialized || _attributeParent == null) {
                return;
            }

            refillGrid();
            _initialized = true;
        }

        /// <summary>
        /// The view is grouped by category, so selected handles can be group rows. OfType keeps
        /// only those that yield an Attribute.
        /// </summary>
        private Runtime.Code.BusinessLogic.Attributes.Attribute[] SelectedAttributes() =>
            attributesGridView.GetSelectedRows().Select(rowHandle => attributesGridView.GetRow(rowHandle)).OfType<Runtime.Code.BusinessLogic.Attributes.Attribute>().ToArray();

        private void refillGrid() {
            var attributes = GetEffectiveAttributes().ToArray();
            // Assigning a fresh array replaces the whole data source.
            attributesGridControl.DataSource = attributes;
        }

        private void attributesListView_DoubleClick(object? sender, EventArgs e) {
            UpdateUI();
            // A double-click goes through the same checks and path as the Edit button.
            if (buttonEdit.Enabled) {
                buttonEdit.PerformClick();
            }
        }

        private void attributesGridView_SelectionChanged(object? sender, DevExpress.Data.SelectionChangedEventArgs e) {
            UpdateUI();
        }

        private void attributesGridView_FocusedRowChanged(object? sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e) {
            UpdateUI();
        }

        private void newContextMenuStrip_Opening(object? sender, CancelEventArgs e) {
            UpdateUI();
            // Cancelling the popup keeps a disabled New button from showing a stale menu.
            if (!buttonNew.Enabled) {
                e.Cancel = true;
                return;
            }

            using (new WaitCursor(this)) {
                AttributeStyle? defaultAttributeStyle = GetDefaultAttributeStyle();

                var infoItems = new List<(string Caption, object? Tag, bool Enabled)>();
                if (DBObjectBase.IsNullOrEmpty(defaultAttributeStyle)) {
                    // Without a default style, a single enabled Standard entry with no style field
                    // is offered.
                    infoItems.Add((Resources.SR_AttributesControl_newContextMenuStripOpening_Standard, null, true));
                } else {
                    var attributes = GetEffectiveAttributes().ToArray();
                    foreach (AttributeStyleField styleField in GetAttributeStyleFields(defaultAttributeStyle)) {
                        // On forms that show promoted attributes, promoted fields are added there,
                        // not here.
                        if (_formSupportsPromotedAttributes && styleField.FieldInfo.IsPromoted) {
                            continue; // Promoted dialog owns the field.
                        }

                        // Inherited attributes count too: a single-instance field already present
                        // anywhere in the effective set is not offered again.
                        if (!styleField.FieldInfo.AllowMultipleInstances && attributes.Any(attribute => attribute.AttributeStyleFieldID == styleField.ID)) {
                            continue;
                        }

                        var caption = styleField.Name;
                        var styleFamilyName = defaultAttributeStyle.Name?.Trim() ?? string.Empty;
                        // The style name prefixes the caption unless it equals the field name,
                        // ignoring case. With style "Address", field "Street" becomes "Address –
                        // Street", while field "Address" stays "Address".
                        if (!string.IsNullOrWhiteSpace(styleFamilyName) && !caption.EqualsNoCase(styleFamilyName)) {
                            caption = styleFamilyName + " – " + caption;
                        }
                        infoItems.Add((caption, styleField, true));
                    }

                    if (infoItems.Count == 0) {
                        // When every field was filtered out, a disabled placeholder explains why
                        // the menu is empty.
                        infoItems.Add((Resources.SR_AttributesControl_newContextMenuStripOpening_NoAttributesToAddLeft, null, false));
                    }
                }

                // Items from the previous opening are detached before the new ones are added.
                ClearNewMenu();
                foreach (var (caption, tag, enabled) in infoItems) {
                    var menuItem = new BarButtonItem { Caption = caption, Tag = tag, Enabled = enabled };
                    menuItem.ItemClick += newContextMenuAdd_Click;
                    _newMenuItems.Add(menuItem);
                    newPopupMenu.ItemLinks.Add(menuItem);
                }
            }
        }

        /// <summary>
        /// Tracks the items created for the New menu so that ClearNewMenu can unhook and release
        /// them and the click handler can reject foreign items.
        /// </summary>
        private readonly List<BarItem> _newMenuItems = new();

        private void ClearNewMenu() {
            newPopupMenu.ItemLinks.Clear();
            foreach (BarItem menuItem in _newMenuItems) {
                menuItem.ItemClick -= newContextMenuAdd_Click;
                // Read before Remove, so items the manager held while AllowDisposeItems was set
                // are not disposed again here; all others are disposed explicitly.
                bool wasOwnedByManager = barManager.AllowDisposeItems && barManager.Items.Contains(menuItem);
                barManager.Items.Remove(menuItem);
                if (!wasOwnedByManager) {
                    menuItem.Dispose();
                }
            }

            _newMenuItems.Clear();
        }

        private void InitializeProvenanceButton() {
            _provenanceButton = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton {
                Name = "attributeProvenanceDetails",
                Text = Resources.AttributeProvenanceDetails,
                AutoSize = true,
                Dock = System.Windows.Forms.DockStyle.Fill,
                TabIndex = 3,
                MinimumSize = buttonEdit.MinimumSize,
                Margin = new System.Windows.Forms.Padding(0, 0, 0, 8),
                AccessibleName = Resources.AttributeProvenanceDetails,
            };
            // Row 3 places the provenance button below New, Edit and Delete, which the designer
            // puts in rows 0 to 2.
            actionsTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            actionsTablePanel.Controls.Add(_provenanceButton);
            actionsTablePanel.SetRow(_provenanceButton, 3);
            actionsTablePanel.SetColumn(_provenanceButton, 0);
            _provenanceButton.Click += (_, _) => {
                // The button is enabled only with one selected attribute, so SingleOrDefault sees
                // at most one row.
                var selected_attribute = SelectedAttributes().SingleOrDefault();
                if (selected_attribute != null) {
                    AttributeProvenancePresentation.Show(
                        this,
                        AttributeProvenancePresentation.Describe(ReadProvenance(selected_attribute), _attributeParent));
                }
            };

            _provenanceSummary = new DevExpress.XtraEditors.LabelControl {
                Name = "attributeProvenanceSummary",
                Dock = System.Windows.Forms.DockStyle.Top,
                AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical,
                AccessibleName = Resources.AttributeProvenanceDetails,
            };
            _provenanceSummary.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            // The summary label goes under the grid in content row 1 and spans both the grid and
            // button columns.
            contentTablePanel.Rows.Add(new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1f));
            contentTablePanel.Controls.Add(_provenanceSummary);
            contentTablePanel.SetRow(_provenanceSummary, 1);
            contentTablePanel.SetColumn(_provenanceSummary, 0);
            contentTablePanel.SetColumnSpan(_provenanceSummary, 2);
        }

        protected virtual AttributeProvenanceMetadata ReadProvenance(SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute attribute) {
            // Virtual so a derived control can supply provenance by other means.
            return AttributeProvenance.Create(_attributeParent, attribute);
        }

        /// <summary>Display-only summary for exactly one selected attribute.</summary>
        private void RefreshProvenanceSummary(SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute[] selected) {
            if (_provenanceSummary == null)
                return;
            // With no selection or with several rows selected, the summary is cleared.
            _provenanceSummary.Text = selected.Length == 1 ? AttributeProvenancePresentation.Source(ReadProvenance(selected[0])) : string.Empty;
        }
    }
}
