/*
 * Builds a grid of editors for the promoted attribute fields of ItemToEdit, one label and one
 * value editor per field, plus a provenance button below them. Initialize must run first: its
 * first call builds the editors, and later calls go to Fill. Fill reuses the editors when the
 * field IDs are unchanged and rebuilds them otherwise. Store writes the editor values back to
 * their attributes. Inside a TablePanel, hiding collapses table rows and the parent relays out.
 * Otherwise the control moves and resizes neighbouring controls by pixels and remembers the space
 * it took so it can give it back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ZetaShortPaths;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Main.Properties;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;
namespace SybeNix.Main.Attributes
{
    /// <summary>
    /// Serves as the promoted-attributes context passed to every value editor, which lets the
    /// editors see each other's live values and change notifications.
    /// </summary>
    public class PromotedAttributesControl : ExtendedUserControlBase, IPromotedAttributesContext
    {
        /// <summary>
        /// _dynamicControls, _fields and _labels are parallel lists: index i in each describes the
        /// same field, so they must always be added to and cleared together.
        /// </summary>
        private readonly List<AttributeValueDynamicControl> _dynamicControls;
        private readonly List<AttributeStyleField> _fields;
        private readonly List<LabelControl> _labels;
        /// <summary>
        /// Set only after a full build; until then ArrangeDynamicFields, GetPreferredSize and the
        /// value-change fan-out do nothing or fall back to the base behaviour.
        /// </summary>
        private bool _finishedBuildingControls;
        /// <summary>
        /// Column count taken from the style, 1 when there is no style; it is an input to the
        /// width-based column calculation, not the final count.
        /// </summary>
        private int _configuredColumns;
        /// <summary>
        /// Re-entrancy guard, because resuming tlp layout can resize this control and call back
        /// into ArrangeDynamicFields through OnSizeChanged.
        /// </summary>
        private bool _arrangingFields;
        /// <summary>
        /// Starts at -1 so that the first size change always counts as a width change.
        /// </summary>
        private int _lastLayoutWidth;
        /// <summary>
        /// Label width supplied from outside; layout uses the larger of this and the widest locally
        /// measured label.
        /// </summary>
        private int _sharedLabelWidth;
        private bool _isHidden;

        /// <summary>
        /// False until the first Initialize builds the editors; Clear resets it so the next
        /// Initialize rebuilds.
        /// </summary>
        private bool _isInitialized;
        private Control _parentContainerToShowHide;
        private Control _parentSiblingToShowHide;
        private bool _resizeVisualControlBelow;
        private Control _visualAboveParentControl;
        private Control _visualBelowParentControl;
        private string _contextDebugHelpingInfo;
        private bool _useAlternativeSource;
        /// <summary>
        /// Stops adjustHeight from re-entering while it changes this control's height and the
        /// heights of its neighbours.
        /// </summary>
        private bool _adjustingLegacyHeight;
        /// <summary>
        /// In non-table hosting, records that neighbours were moved or resized to take over this
        /// control's space. _hiddenVerticalSpace holds the pixels involved so RestoreLegacySpace
        /// can undo exactly that amount.
        /// </summary>
        private bool _legacyWasHidden;
        private int _hiddenVerticalSpace;
        /// <summary>
        /// Created only when at least one field exists; it always sits in the last table row and
        /// spans every column.
        /// </summary>
        private MySimpleButton _provenanceDetails;

        private IContainer components;
        private TablePanel tlp;

        /// <summary>Gets or sets a value indicating whether the control is read only.</summary>
        /// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
        [DefaultValue(false)]
        public bool IsReadOnly { get; set; }


        /// <summary>Gets or sets the item to edit.</summary>
        /// <value>The item to edit.</value>
        public DBObjectBase ItemToEdit { get; set; }

        /// <summary>
        /// Reads the style from ItemToEdit, which must be set and implement IAttributeAware. A
        /// missing style yields an empty collection and one column; a style that reports
        /// IsNullOrEmpty throws instead.
        /// </summary>
        protected virtual AttributeStyleFieldCollection GetPromotedFields(bool alternative, out int columns)
        {
            var item = (IAttributeAware)ItemToEdit;
            AttributeStyle style = alternative
                ? item.AlternativeEffectiveDefaultAttributeStyleForThisElement
                : item.EffectiveDefaultAttributeStyleForThisElement;
            // The out value is assigned before the null check so callers always receive a column
            // count, even for the empty result.
            columns = style?.AdvancedSettings.PromotionDisplayColumnCount ?? 1;
            if (style == null)
                return new AttributeStyleFieldCollection();
            if (style.IsNullOrEmpty())
                throw new InvalidOperationException(
                    "Promoted attributes require a persisted style definition.");
            return style.PromotedFields;
        }

        /// <summary>
        /// Override point for tests or subclasses; the base asks the item for the attribute
        /// matching the style field.
        /// </summary>
        protected virtual Attribute ResolveAttribute(AttributeStyleField field)
        {
            return ((IAttributeAware)ItemToEdit).GetAttribute(field);
        }

        /// <summary>
        /// Factory hook for the value editor; the base ignores the field and always returns a new
        /// generic editor.
        /// </summary>
        protected virtual AttributeValueDynamicControl CreateValueControl(
            AttributeStyleField field)
        {
            return new AttributeValueDynamicControl();
        }

        public PromotedAttributesControl()
        {
            _dynamicControls = new List<AttributeValueDynamicControl>();
            _fields = new List<AttributeStyleField>();
            _labels = new List<LabelControl>();
            _configuredColumns = 1;
            // -1 never equals a real width, so the first OnSizeChanged always arranges the fields.
            _lastLayoutWidth = -1;

            InitializeComponent();
            // Skin indents are turned off so that spacing comes only from the margins
            // ArrangeDynamicFields sets.
            tlp.UseSkinIndents = false;

            if (!DesignModeHelper.IsDesignMode)
            {
                Text = "PromotedAttributesControl";
            }
        }

        /// <summary>
        /// Returns the editor's current, possibly unsaved value rather than the stored attribute
        /// value. Names are matched with EqualsNoCase, and the result is an empty string when no
        /// editor matches or the value is null.
        /// </summary>
        public string GetLiveAttributeValue(string attributeName)
        {
            return _dynamicControls.FirstOrDefault(
                c => c.Attribute.Name.EqualsNoCase(attributeName))?.Value ?? string.Empty;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (DesignModeHelper.IsDesignMode)
                e.Graphics.FillRectangle(SystemBrushes.ControlDark, e.ClipRectangle);
        }

        /// <summary>
        /// Stores the hosting context and the item, then either builds the editors (first call) or
        /// refills them. wantHide hides the control even when fields exist.
        /// </summary>
        public void Initialize(Control parentContainerToShowHide, Control visualAboveParentControl,
            Control visualBelowParentControl, bool resizeVisualControlBelow,
            DBObjectBase itemToEdit, bool wantHide, bool useAlternativeSource, string contextDebugHelpingInfo, Control parentSiblingToShowHide = null)
        {
            // RestoreLegacySpace works through the stored neighbour fields, so space lent to the
            // old neighbours is returned before those references are replaced.
            if (_parentContainerToShowHide != parentContainerToShowHide
                || _visualBelowParentControl != visualBelowParentControl
                || _visualAboveParentControl != visualAboveParentControl
                || _resizeVisualControlBelow != resizeVisualControlBelow)
            {
                RestoreLegacySpace();
            }
            WantHide = wantHide;
            _parentContainerToShowHide = parentContainerToShowHide;
            _visualAboveParentControl = visualAboveParentControl;
            _visualBelowParentControl = visualBelowParentControl;
            ItemToEdit = itemToEdit;
            _resizeVisualControlBelow = resizeVisualControlBelow;
            _contextDebugHelpingInfo = contextDebugHelpingInfo;
            _useAlternativeSource = useAlternativeSource;
            _parentSiblingToShowHide = parentSiblingToShowHide;
            // AutoSize is on only under a TablePanel; in legacy hosting adjustHeight sets the
            // height by hand.
            AutoSize = HasTableParent;

            if (!_isInitialized)
            {
                int minimumRequiredHeight;
                checkBuildDynamicFields(out var hide, out minimumRequiredHeight,
                    useAlternativeSource);
                // Hidden when the style yields no fields or the caller asked for it.
                ApplyFieldVisibility(hide || wantHide);
                if (!hide && !wantHide)
                {
                    if (HasTableParent)
                    {
                        AutoSize = true;
                        // In table hosting, the measured height is applied and the parent table
                        // relays out to make room.
                        Height =
                            minimumRequiredHeight;
                        Parent?.PerformLayout();
                    }
                    else
                        adjustHeight(false, minimumRequiredHeight);
                }
                _isInitialized = true;
                _isHidden = hide || wantHide;
            }
            else
            {
                // Already built: refresh the values, keeping the editors when the field set is
                // unchanged.
                Fill();
            }
        }

        /// <summary>
        /// Hides by collapsing the host row and raising Hidden (table hosting), or by lending space
        /// to neighbours (legacy hosting). Showing first takes back any lent space and then makes
        /// this control, the container and the sibling visible.
        /// </summary>
        private void ApplyFieldVisibility(bool hide)
        {
            if (hide)
            {
                if (HasTableParent)
                {
                    // The container, or this control when there is none, and the optional sibling
                    // each lose their table row.
                    SetPromotedHostVisibility(_parentContainerToShowHide ?? this, false);
                    if (_parentSiblingToShowHide != null)
                        SetPromotedHostVisibility(_parentSiblingToShowHide, false);
                    Hidden?.Invoke(this, EventArgs.Empty);
                }
                else
                    checkHideMyself(true);
                return;
            }

            // Taken back before the control becomes visible so neighbours stop overlapping it.
            RestoreLegacySpace();
            SetPromotedHostVisibility(this, true);
            if (_parentContainerToShowHide != null)
                SetPromotedHostVisibility(_parentContainerToShowHide, true);
            if (_parentSiblingToShowHide != null)
                SetPromotedHostVisibility(_parentSiblingToShowHide, true);
        }

        /// <summary>
        /// Passes one editor's change to every other editor. It is suppressed during a build or
        /// Fill so that setting values in code does not cascade.
        /// </summary>
        private void DynamicValueChanged(object sender, PromotedAttributeValueChangedEventArgs args)
        {
            if (!_finishedBuildingControls || IsFilling)
                return;
            foreach (AttributeValueDynamicControl control in _dynamicControls.Where(c => c != sender))
                control.NotifyOtherValueChanged((AttributeValueDynamicControl)sender, args);
        }

        public event EventHandler Hidden;

        /// <summary>
        /// Refills values, doing nothing before Initialize or while a Fill is already running;
        /// IsFilling is reset in finally even if resolving fails.
        /// </summary>
        public void Fill()
        {
            if (!_isInitialized || IsFilling)
                return;
            IsFilling = true;
            try
            {
                AttributeStyleFieldCollection fields = GetPromotedFields(
                    _useAlternativeSource, out _configuredColumns);
                // Fast path when the new field IDs match the old ones in the same order, e.g. old
                // [A,B] and new [A,B]; [B,A] or [A,B,C] rebuilds everything.
                if (_fields.Select(f => f.ID).SequenceEqual(fields.Select(f => f.ID)))
                {
                    for (int index = 0; index < fields.Count; index++)
                    {
                        Attribute attribute = ResolveAttribute(fields[index]);
                        AttributeValueDynamicControl control = _dynamicControls[index];
                        // Each reused editor must still be bound to the same style field as
                        // before; a mismatch throws rather than showing a value under the wrong
                        // label.
                        if (attribute.AttributeStyleFieldID !=
                            control.Attribute.AttributeStyleFieldID)
                            throw new InvalidOperationException(
                                "An attribute field changed identity while refilling the editor.");
                        control.IsReadOnly = IsReadOnly;
                        control.Initialize(attribute, this);
                        control.Value = attribute.Value;
                        // The fresh field object replaces the old one, so later layout reads its
                        // current label settings.
                        _fields[index] = fields[index];
                        _labels[index].Text = ProvenanceLabel(fields[index],
                            attribute);
                    }
                    // Here the hidden state includes WantHide; the rebuild path below stores only
                    // the empty case and applies WantHide separately.
                    _isHidden = fields.Count == 0 || WantHide;
                    ApplyFieldVisibility(_isHidden);
                    ArrangeDynamicFields();
                    Parent?.PerformLayout();
                    return;
                }

                // Field set changed: dispose everything and rebuild from scratch.
                checkBuildDynamicFields(out var hide, out var minimumRequiredHeight,
                    _useAlternativeSource);
                _isHidden = hide;
                ApplyFieldVisibility(hide || WantHide);
                if (!hide && !WantHide)
                {
                    if (HasTableParent)
                    {
                        Height = minimumRequiredHeight;
                        Parent?.PerformLayout();
                    }
                    else
                        adjustHeight(false, minimumRequiredHeight);
                }
            }
            finally
            {
                IsFilling = false;
            }
        }

        public bool WantHide { get; private set; }
        public bool IsFilling { get; private set; }

        /// <summary>
        /// Does nothing when hidden on request or read only. Otherwise every editor is validated
        /// first, then each value is copied into its attribute and stored one by one in display
        /// order, and Stored is raised.
        /// </summary>
        public void Store()
        {
            if (WantHide || IsReadOnly)
                return;
            ValidateControl();
            foreach (AttributeValueDynamicControl control in _dynamicControls)
            {
                Attribute attribute = control.Attribute;
                attribute.Value = control.Value;
                attribute.Store();
            }
            Stored?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Disposes all editors and forgets the item so the next Initialize rebuilds; the hosting
        /// references and any lent legacy space are left as they are.
        /// </summary>
        public void Clear()
        {
            ResetDynamicFields();
            _isInitialized = false;
            _isHidden = false;
            WantHide = false;
            ItemToEdit = null;
        }

        /// <summary>
        /// Skipped in the same cases as Store; each editor validates itself.
        /// </summary>
        public void ValidateControl()
        {
            if (WantHide || IsReadOnly)
                return;
            foreach (AttributeValueDynamicControl control in _dynamicControls)
                control.ValidateControl();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing
                && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// tlp docks to the top and auto-sizes; rows and columns are added later by
        /// ArrangeDynamicFields.
        /// </summary>
        private void InitializeComponent()
        {
            tlp = new TablePanel();
            ((ISupportInitialize)tlp).BeginInit();
            SuspendLayout();
            //
            // tlp
            //
            tlp.Dock = DockStyle.Top;
            tlp.AutoSize = true;
            tlp.Padding = Padding.Empty;
            tlp.Location = new Point(0, 0);
            tlp.Margin = new Padding(0);
            tlp.Name = "tlp";
            tlp.Size = new Size(21, 18);
            tlp.TabIndex = 0;
            //
            // PromotedAttributesControl
            //
            AutoScaleDimensions = new SizeF(7F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tlp);
            Margin = new Padding(0);
            Name = "PromotedAttributesControlCore";
            Size = new Size(21, 18);
            ((ISupportInitialize)tlp).EndInit();
            ResumeLayout(false);
        }

        public event EventHandler Stored;

        /// <summary>
        /// Widest measured label among fields that show a label, or 0 when no field does.
        /// </summary>
        internal int PreferredLabelWidth => _fields
            .Select((@field, index) => new { @field, index })
            .Where(item => item.field.FieldInfo.ShowPromotionTextLabel)
            .Select(item => EditorLabelAlignment.Measure(_labels[item.index]))
            .DefaultIfEmpty(0)
            .Max();

        /// <summary>
        /// Setting a new value rearranges immediately; setting the same value does nothing.
        /// </summary>
        internal int SharedLabelWidth
        {
            get => _sharedLabelWidth;
            set
            {
                if (_sharedLabelWidth == value)
                    return;
                _sharedLabelWidth = value;
                ArrangeDynamicFields();
            }
        }

        /// <summary>
        /// Label width for a single group of the given width, taken from the shared layout metrics
        /// with one column.
        /// </summary>
        private static int LabelWidth(int groupWidth, int preferredLabelWidth)
        {
            return EditorFieldLayoutMetrics.Calculate(
                groupWidth, 1, 1, preferredLabelWidth).LabelWidth;
        }

        /// <summary>
        /// Table hosting applies when this control or its show/hide container sits directly in a
        /// TablePanel.
        /// </summary>
        private bool HasTableParent =>
            Parent is TablePanel ||
            _parentContainerToShowHide?.Parent is TablePanel;

        /// <summary>
        /// Hides the table row as well as the control so the row collapses instead of leaving a
        /// gap; hosts not placed in a row (negative row) only change Visible.
        /// </summary>
        private static void SetPromotedHostVisibility(Control host, bool visible)
        {
            if (host.Parent is TablePanel panel)
            {
                int row = panel.GetRow(host);
                if (row >= 0)
                    panel.Rows[row].Visible = visible;
            }
            host.Visible = visible;
        }

        /// <summary>
        /// The DPI-scaled constants and the widest editor MinimumContentWidth (0 with no editors)
        /// go to the shared metrics, which decide how many of the configured columns fit the width.
        /// </summary>
        private int GetColumnCount(int width, int preferredLabelWidth)
        {
            return EditorFieldLayoutMetrics.Calculate(width, _configuredColumns,
                LogicalToDeviceUnits(360), preferredLabelWidth,
                _dynamicControls
                    .Select(editor => editor.MinimumContentWidth)
                    .DefaultIfEmpty(0)
                    .Max(),
                LogicalToDeviceUnits(18)).ColumnCount;
        }

        /// <summary>
        /// Checks the build dynamic fields.
        /// </summary>
        /// <param name="hide">if set to <c>true</c> [hide].</param>
        private void checkBuildDynamicFields(out bool hide, out int minimumRequiredHeight, bool alternative)
        {
            // Layout is suspended so adding many controls causes one layout pass at the end.
            tlp.SuspendLayout();
            try
            {
                // Old editors, labels and the provenance button are disposed before new ones are
                // created.
                ResetDynamicFields();

                AttributeStyleFieldCollection fields = GetPromotedFields(alternative, out _configuredColumns);


                foreach (AttributeStyleField field in fields)
                {
                    Attribute attribute = ResolveAttribute(field);
                    AttributeValueDynamicControl valueControl = CreateValueControl(field);
                    valueControl.IsReadOnly = IsReadOnly;
                    valueControl.AutoSize = true;
                    valueControl.Dock = DockStyle.Top;
                    // Tab order follows field order, and the provenance button takes the next
                    // index after the last editor.
                    valueControl.TabIndex = _dynamicControls.Count;
                    // The editor is added to tlp before Initialize and before its value is set;
                    // ValueChanged is subscribed only after that.
                    tlp.Controls.Add(valueControl);
                    valueControl.Initialize(attribute, this);
                    // A null attribute gives the editor a null value.
                    valueControl.Value = attribute?.Value;
                    valueControl.ValueChanged += DynamicValueChanged;


                    // The label text has two lines: the field's promotion label and a provenance
                    // source line.
                    var label = new MyLabelControl
                    {
                        Name = "attributeLabel" + _fields.Count,
                        Text = ProvenanceLabel(field, attribute),
                        AutoSizeMode = LabelAutoSizeMode.Vertical,
                        Dock = DockStyle.Top,
                        TabStop = false,
                        Visible = field.FieldInfo.ShowPromotionTextLabel
                    };
                    label.Appearance.TextOptions.WordWrap =
                        DevExpress.Utils.WordWrap.Wrap;
                    label.Appearance.Options.UseTextOptions = true;
                    tlp.Controls.Add(label);

                    _fields.Add(field);
                    _labels.Add(label);
                    _dynamicControls.Add(valueControl);
                }

                // Keep provenance below the fields.
                if (fields.Count > 0)
                    AddProvenanceDetails();

                hide = fields.Count == 0;
                // Must be set before ArrangeDynamicFields, which returns early otherwise.
                _finishedBuildingControls = true;
                ArrangeDynamicFields();
            }
            finally
            {
                tlp.ResumeLayout(true);
            }

            // Measured after layout resumes, using the GetPreferredSize override at the current
            // client width; 0 when there are no fields.
            minimumRequiredHeight = !hide
                ? GetPreferredSize(new Size(ClientSize.Width, 0)).Height
                : 0;
        }

        /// <summary>
        /// Snapshot with ToArray because disposing a child removes it from tlp.Controls during the
        /// loop.
        /// </summary>
        private void ResetDynamicFields()
        {
            _finishedBuildingControls = false;
            foreach (Control control in tlp.Controls.Cast<Control>().ToArray())
                control.Dispose();
            tlp.Controls.Clear();
            tlp.Columns.Clear();
            tlp.Rows.Clear();
            _dynamicControls.Clear();
            _labels.Clear();
            _fields.Clear();
        }

        /// <summary>
        /// Places labels and editors into a label-plus-value column pair per group, wrapping fields
        /// row by row; the provenance button takes the extra last row.
        /// </summary>
        private void ArrangeDynamicFields()
        {
            if (_arrangingFields || !_finishedBuildingControls || _fields.Count == 0)
                return;

            _arrangingFields = true;
            tlp.SuspendLayout();
            try
            {
                int preferredLabel = Math.Max(SharedLabelWidth,
                    PreferredLabelWidth);
                // The column count depends on width, so the grid reshapes as the control is
                // resized.
                int columns = GetColumnCount(ClientSize.Width, preferredLabel);
                int labelWidth = LabelWidth(ClientSize.Width / columns, preferredLabel);
                // Ceiling division: 5 fields in 2 columns gives (5 + 1) / 2 = 3 rows, plus one
                // more row for the button.
                int rows = (_fields.Count + columns - 1) / columns;
                // Columns and rows are rebuilt only when the grid shape changes, which avoids
                // needless relayout on every resize.
                if (tlp.Columns.Count != columns * 2 || tlp.Rows.Count != rows + 1)
                {
                    tlp.Columns.Clear();
                    tlp.Rows.Clear();
                    for (int c = 0; c < columns; c++)
                    {
                        // Each group is an auto-sized label column and a relative value column
                        // that share the leftover width.
                        tlp.Columns.Add(new TablePanelColumn(
                            TablePanelEntityStyle.AutoSize, 1));
                        tlp.Columns.Add(new TablePanelColumn(
                            TablePanelEntityStyle.Relative, 100));
                    }
                    for (int r = 0; r < rows; r++)
                        tlp.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
                    tlp.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1));
                }
                tlp.SetRow(_provenanceDetails, rows);
                tlp.SetColumn(_provenanceDetails, 0);
                tlp.SetColumnSpan(_provenanceDetails, columns * 2);

                for (int index = 0; index < _fields.Count; index++)
                {
                    // For index 3 with 2 columns: row 1, group 1, label column 2, value column 3.
                    int row = index / columns;
                    int groupColumn = index % columns;
                    int labelColumn = groupColumn * 2;
                    var fieldInfo = _fields[index].FieldInfo;
                    // A field with its label hidden but the label space kept lets its editor span
                    // both the label and the value column.
                    bool usesReservedLabelSlot = !fieldInfo.ShowPromotionTextLabel
                        && fieldInfo.UsePromotionTextLabelSpace;
                    // Groups are separated by 12 scaled units; the last group keeps only 1.
                    int gap = groupColumn < columns - 1
                        ? LogicalToDeviceUnits(12)
                        : 1;
                    // Rows are separated by 6 scaled units; the last row has no gap before the
                    // button.
                    int rowGap = row < rows - 1 ? LogicalToDeviceUnits(6) : 0;
                    LabelControl label = _labels[index];
                    label.Visible = fieldInfo.ShowPromotionTextLabel;
                    label.Margin = new Padding(
                        0, 0, LogicalToDeviceUnits(6), rowGap);
                    EditorLabelAlignment.Fit(label, labelWidth);
                    tlp.SetRow(label, row);
                    tlp.SetColumn(label, labelColumn);
                    AttributeValueDynamicControl value = _dynamicControls[index];
                    value.Margin = new Padding(0, 0, gap, rowGap);
                    tlp.SetRow(value, row);
                    tlp.SetColumn(value, usesReservedLabelSlot ? labelColumn : labelColumn + 1);
                    tlp.SetColumnSpan(value, usesReservedLabelSlot ? 2 : 1);
                }
            }
            finally
            {
                tlp.ResumeLayout(true);
                _arrangingFields = false;
            }
        }

        /// <summary>
        /// Repeats ArrangeDynamicFields' math to predict height for a proposed width, without
        /// touching the live layout. A width of 0 or less falls back to the current Width, clamped
        /// to at least 1.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            if (tlp == null || !_finishedBuildingControls)
                return base.GetPreferredSize(proposedSize);
            int width = Math.Max(1, proposedSize.Width > 0
                ? proposedSize.Width : Width);
            if (_fields.Count == 0)
                return new Size(width, 0);
            int preferredLabel = Math.Max(SharedLabelWidth,
                PreferredLabelWidth);
            int columns = GetColumnCount(width, preferredLabel);
            int columnWidth = width / columns;
            // The label share includes the 6-unit right margin that ArrangeDynamicFields gives
            // each label.
            int labelWidth = LabelWidth(columnWidth, preferredLabel) + LogicalToDeviceUnits(6);
            int rows = (_fields.Count + columns - 1) / columns;
            int height = 0;
            for (int row = 0; row < rows; row++)
            {
                int rowHeight = 0;
                for (int column = 0; column < columns; column++)
                {
                    int index = row * columns + column;
                    if (index >= _fields.Count)
                        break;
                    var fieldInfo = _fields[index].FieldInfo;
                    int gap = column < columns - 1 ? LogicalToDeviceUnits(12) : 1;
                    // Spanning editors get the whole group width minus the gap; others also lose
                    // the label share.
                    int valueWidth = !fieldInfo.ShowPromotionTextLabel
                        && fieldInfo.UsePromotionTextLabelSpace
                            ? columnWidth - gap
                            : columnWidth - labelWidth - gap;
                    int valueHeight = _dynamicControls[index]
                        .GetPreferredSize(new Size(Math.Max(1, valueWidth), 0)).Height;
                    // The label is measured at its width without the margin; hidden labels add no
                    // height.
                    int labelHeight = fieldInfo.ShowPromotionTextLabel
                        ? _labels[index].GetPreferredSize(
                            new Size(Math.Max(1, labelWidth - LogicalToDeviceUnits(6)), 0)).Height
                        : 0;
                    // Row height is the tallest label or editor in that row.
                    rowHeight = Math.Max(rowHeight, Math.Max(valueHeight, labelHeight));
                }
                height += rowHeight + (row < rows - 1 ? LogicalToDeviceUnits(6) : 0);
            }
            // The provenance button's height is added, or 0 before it exists.
            return new Size(width,
                height + (_provenanceDetails?.GetPreferredSize(new Size(width, 0)).Height ?? 0));
        }

        /// <summary>
        /// Only width changes matter because wrapping and column count depend on width alone.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            bool widthChanged = _lastLayoutWidth != ClientSize.Width;
            _lastLayoutWidth = ClientSize.Width;
            base.OnSizeChanged(e);
            if (!widthChanged)
                return;
            ArrangeDynamicFields();
            // After arranging, the height is recomputed unless the control is hidden, not yet
            // built, or mid-arrangement.
            if (!_isInitialized || _arrangingFields || _isHidden || WantHide)
                return;
            if (HasTableParent)
                Parent?.PerformLayout();
            else
                adjustHeight(false, GetPreferredSize(new Size(ClientSize.Width, 0)).Height);
        }

        /// <summary>
        /// Scaled gaps and label sizes change with DPI, so the grid is rearranged and the parent
        /// relays out.
        /// </summary>
        protected override void OnDpiChangedAfterParent(EventArgs e)
        {
            base.OnDpiChangedAfterParent(e);
            ArrangeDynamicFields();
            Parent?.PerformLayout();
        }

        /// <summary>
        /// Only grows, never shrinks. For Height 40 and required 100, growBy is 60. The container
        /// grows by 60, and then either the control below moves down 60 and shrinks by 60, or the
        /// container moves up 60 and the control above shrinks by 60.
        /// </summary>
        private void adjustHeight(bool hide, int minimumRequiredHeight)
        {
            if (hide || _adjustingLegacyHeight || Height >= minimumRequiredHeight)
                return;

            _adjustingLegacyHeight = true;
            try
            {
                int growBy = minimumRequiredHeight - Height;
                if (_parentContainerToShowHide != null)
                    _parentContainerToShowHide.Height += growBy;
                Height = minimumRequiredHeight;
                if (_resizeVisualControlBelow)
                {
                    if (_visualBelowParentControl != null)
                        MoveLegacyContent(growBy);
                }
                else
                {
                    if (_parentContainerToShowHide != null)
                        _parentContainerToShowHide.Top -= growBy;
                    if (_visualAboveParentControl != null)
                        _visualAboveParentControl.Height -= growBy;
                }
            }
            finally
            {
                _adjustingLegacyHeight = false;
            }
        }

        /// <summary>
        /// Runs once per hidden state; _legacyWasHidden stops a second call from lending the same
        /// space twice.
        /// </summary>
        private void checkHideMyself(bool hide)
        {
            if (!hide || _legacyWasHidden)
                return;

            _legacyWasHidden = true;
            (_parentContainerToShowHide ?? this).Visible = false;
            if (_parentSiblingToShowHide != null)
                _parentSiblingToShowHide.Visible = false;
            if (_resizeVisualControlBelow && _visualBelowParentControl != null)
            {
                // The lent space is the distance from the container's top, or this control's top,
                // down to the control below. That control moves up by this amount and grows to
                // fill it.
                _hiddenVerticalSpace = _visualBelowParentControl.Top -
                    (_parentContainerToShowHide?.Top ?? Top);
                MoveLegacyContent(-_hiddenVerticalSpace);
            }
            else if (!_resizeVisualControlBelow && _visualAboveParentControl != null)
            {
                // Otherwise the control above grows by this control's height.
                _hiddenVerticalSpace = Height;
                _visualAboveParentControl.Height += _hiddenVerticalSpace;
            }
            Hidden?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Undoes checkHideMyself using the recorded pixel amount, then clears the record so the
        /// space is returned only once.
        /// </summary>
        private void RestoreLegacySpace()
        {
            if (!_legacyWasHidden)
                return;
            if (_resizeVisualControlBelow && _visualBelowParentControl != null)
                MoveLegacyContent(_hiddenVerticalSpace);
            else if (!_resizeVisualControlBelow && _visualAboveParentControl != null)
                _visualAboveParentControl.Height -= _hiddenVerticalSpace;
            _legacyWasHidden = false;
            _hiddenVerticalSpace = 0;
        }

        /// <summary>
        /// Shifts the top edge by the offset and changes the height by the opposite amount, so the
        /// bottom edge stays put unless the height clamps at 0.
        /// </summary>
        private void MoveLegacyContent(int verticalOffset)
        {
            Control target = _visualBelowParentControl;
            target.SetBounds(target.Left, target.Top + verticalOffset,
                target.Width, Math.Max(0, target.Height - verticalOffset));
        }

        /// <summary>
        /// Override point for provenance lookup; the base builds it from the item, attribute and
        /// field.
        /// </summary>
        protected virtual AttributeProvenanceMetadata ReadProvenance(
            Attribute attribute, AttributeStyleField field)
        {
            return AttributeProvenance.Create(
                (IAttributeAware)ItemToEdit, attribute, field);
        }

        /// <summary>
        /// Adds the button that opens a combined provenance description for all fields.
        /// </summary>
        private void AddProvenanceDetails()
        {
            _provenanceDetails = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton
            {
                Name = "promotedAttributeProvenanceDetails",
                Text = Properties.Resources.AttributeProvenanceDetails,
                AutoSize = true,
                Dock = DockStyle.Top,
                TabIndex = _dynamicControls.Count,
                MinimumSize = LogicalToDeviceUnits(new Size(75, 28)),
                AccessibleName = Properties.Resources.AttributeProvenanceDetails
            };
            // The text is built at click time from the current editors, so it reflects the latest
            // build, with blank lines between the entries of each field.
            _provenanceDetails.Click += (_, _) =>
            {
                string text = Properties.Resources.AttributeProvenancePromotedRule +
                    Environment.NewLine + Environment.NewLine +
                    string.Join(Environment.NewLine + Environment.NewLine,
                    _dynamicControls.Select((control, index) =>
                        AttributeProvenancePresentation.Describe(
                            ReadProvenance(control.Attribute, _fields[index]),
                            (IAttributeAware)ItemToEdit)));
                AttributeProvenancePresentation.Show(this, text);
            };
            tlp.Controls.Add(_provenanceDetails);
        }

        /// <summary>
        /// Label text: the promotion label, a line break, then the short provenance source for this
        /// attribute.
        /// </summary>
        private string ProvenanceLabel(
            AttributeStyleField field, Attribute attribute)
        {
            return field.FieldInfo.PromotionTextLabelIntelli +
                Environment.NewLine +
                AttributeProvenancePresentation.Source(
                    ReadProvenance(attribute, field));
        }
    }
}
