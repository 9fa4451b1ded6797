/*
 * Builds a scrollable two-column form with one label and one editor row for each configured
 * bug-entry field, fills the editors from the supplied values, and writes the edited values back.
 * A caller first passes in data through SetAdvancedSettings, then calls Initialize to build and
 * fill the rows, and later calls StoreToItem before reading the results through the getters. Every
 * editor is kept in _fieldEditors and carries its field info in Tag, so fill, store and
 * required-field checks all walk that one list. Values go back into a private copy of the advanced
 * settings, the summary and description strings, and the attachment collection passed in by the
 * caller. _isInitializing keeps change events raised while filling the editors from triggering
 * UpdateUI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using ExtendedControlsLibrary.General;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomForm;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.Runtime.Code.Helper;
using SybeNix.RuntimeBase.Code.Collections;

namespace SybeNix.Main.BugTracker.BugTrackerItemEditing
{
    /// <summary>
    /// Holds the per-item state between SetAdvancedSettings and StoreToItem, and owns the
    /// dynamically built editor rows.
    /// </summary>
    public class EditBugTrackerItemControl : ExtendedUserControlBase
    {
        /// <summary>
        /// Private copy of the settings passed in. Non-Summary, non-Description and non-Attachments
        /// fields are written here by symbolic name.
        /// </summary>
        private Dictionary<string, string> _advancedSettings;
        /// <summary>
        /// The caller's own collection, not a copy. Storing an attachments field removes unchecked
        /// entries from it in place.
        /// </summary>
        private AttachmentCollection _attachments;
        private string _description;
        /// <summary>
        /// Field definitions that drive which rows are built and which fields get default values on
        /// store.
        /// </summary>
        private ConfigureBugEnteringFieldInfoCollection _infos;
        private bool _isNew;
        /// <summary>
        /// True only inside Initialize, so markAsModified skips UpdateUI while the editors are
        /// being filled.
        /// </summary>
        private bool _isInitializing;
        private string _summary;
        private IBugTrackerAware _bugTrackerAware;
        private TablePanel fieldTablePanel;
        private IContainer components;
        /// <summary>
        /// Set while a scroll-size update is waiting on the message queue, so repeated size changes
        /// post only one callback.
        /// </summary>
        private bool _scrollLayoutQueued;
        /// <summary>
        /// Each editor created by createOneControl, in row order. Fill, store, required-check and
        /// font updates all iterate this list.
        /// </summary>
        private readonly List<Control> _fieldEditors = new List<Control>();

        /// <summary>
        /// Builds the scroll host and empty table panel once. The rows themselves are created later
        /// by Initialize.
        /// </summary>
        public EditBugTrackerItemControl()
        {
            InitializeComponent();
            InitializeDynamicBugLayout();
        }

        /// <summary>
        /// Height of the control as captured at the start of the last Initialize call.
        /// </summary>
        public int InitialHeight { get; private set; }

        /// <summary>
        /// Must be called before Initialize, because the editors are created and filled from the
        /// values stored here.
        /// </summary>
        public void SetAdvancedSettings(bool isNew,
                                        Dictionary<string, string> advancedSettings,
                                        ConfigureBugEnteringFieldInfoCollection bugEnteringFieldInfos,
                                        string summary,
                                        string description,
                                        AttachmentCollection attachments,
                                        IBugTrackerAware bugTrackerAware)
        {
            _isNew = isNew;
            // Copies the dictionary so edits never touch the caller's instance. A null argument
            // becomes an empty dictionary.
            _advancedSettings = advancedSettings == null ? new Dictionary<string, string>() : new Dictionary<string, string>(advancedSettings);
            _infos = bugEnteringFieldInfos;
            _summary = summary;
            _description = description;
            _attachments = attachments;

            // Marks every attachment as kept. The Attachments branch of setFieldValue later clears
            // these flags and re-marks only the checked IDs.
            foreach (Attachment attachment in attachments)
            {
                attachment.Tag = true;
            }

            _bugTrackerAware = bugTrackerAware;
        }

        /// <summary>
        /// Returns a fresh copy, so callers cannot change the internal state through the result.
        /// </summary>
        public Dictionary<string, string> GetAdvancedSettings()
        {
            if (_advancedSettings != null)
            {
                return new Dictionary<string, string>(_advancedSettings);
            }
            return new Dictionary<string, string>();
        }

        public string GetSummary()
        {
            return _summary;
        }

        public string GetDescription()
        {
            return _description;
        }

        public AttachmentCollection GetAttachments()
        {
            return _attachments;
        }

        /// <summary>
        /// Rebuilds all rows from scratch, which makes it safe to call again after
        /// SetAdvancedSettings supplies new data. Layout is suspended for the whole rebuild and
        /// resumed in finally even if creation or filling throws.
        /// </summary>
        public void Initialize()
        {
            // Taken before any rows are added, so it reflects the size of the host rather than the
            // content.
            InitialHeight = Height;
            // Suppresses UpdateUI for the change events that fillAllControls raises.
            _isInitializing = true;
            fieldTablePanel.SuspendLayout();

            try
            {
                // Cleared before the old controls are disposed, so fill, store and required checks
                // never reach a disposed editor.
                _fieldEditors.Clear();

                // Enumerates a snapshot array, because disposing a child removes it from the
                // Controls collection being walked.
                foreach (Control control in fieldTablePanel.Controls.Cast<Control>().ToArray())
                {
                    control.Dispose();
                }

                fieldTablePanel.Rows.Clear();
                createAllControls();

                fillAllControls();
                // Applies the current font and memo heights to the new editors, and queues the
                // scroll-size update.
                UpdateDynamicBugMetrics();
            }
            finally
            {
                fieldTablePanel.ResumeLayout(true);
                _isInitializing = false;
            }

            // Called once after filling, because markAsModified was muted while the editors
            // received their values.
            UpdateUI();
        }

        /// <summary>
        /// A configured default, after placeholder replacement, wins. Only when it comes out null
        /// or empty is the advanced settings entry with a case-insensitively matching key used,
        /// after its own placeholder replacement and cleanup. For example, no default for field
        /// "Priority" and a setting "priority"="High" gives the cleaned-up "High". With no match,
        /// the empty default is returned.
        /// </summary>
        private string getEffectiveDefaultValue(ConfigureBugEnteringFieldInfo info)
        {
            string defaultValue = info.DefaultValue;
            defaultValue = AdvancedSettingsHelper.ReplaceAttributePlaceholders(defaultValue, _bugTrackerAware);

            if (String.IsNullOrEmpty(defaultValue))
            {
                if (_advancedSettings != null && _advancedSettings.Count > 0)
                {
                    foreach (String name in _advancedSettings.Keys)
                    {
                        // Linear scan with case-insensitive comparison, because the dictionary
                        // itself uses the default case-sensitive comparer.
                        if (String.Compare(name, info.SymbolicName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return BugTrackerApi.Common.BugTrackerHelper.CleanupValue(AdvancedSettingsHelper.ReplaceAttributePlaceholders(_advancedSettings[name], _bugTrackerAware));
                        }
                    }
                    return defaultValue;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns the configured empty value unchanged. It is the reference value that
        /// isOneControlRequiredFilled compares against.
        /// </summary>
        private string getEffectiveEmptyValue(ConfigureBugEnteringFieldInfo info)
        {
            return info.EmptyValue;
        }

        /// <summary>
        /// Disposes the designer container. The dynamic child controls are disposed through the
        /// normal Controls hierarchy.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets font-based autoscaling with a 7x17 base size, so the control scales with its font.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(7f, 17f);
            AutoScaleMode = AutoScaleMode.Font;
            Margin = new Padding(0);
            Name = "EditBugTrackerItemControl";
            ResumeLayout(false);
        }

        /// <summary>
        /// Creates a row for a visible field only when the item is new. For an existing item, only
        /// the Attachments and Description fields get rows. The second loop in StoreToItem fills
        /// every skipped field with its default.
        /// </summary>
        private void createAllControls()
        {
            // True unless the provider reports OpenProject. A null provider yields null, which
            // differs from OpenProject, so it also counts as true.
            bool isNoOrTaskBasedBugtracker = _infos.ProjectPropertyGridProvider?.BugtrackerType != BugTrackerApi.Common.BugTrackerType.OpenProject;

            foreach (ConfigureBugEnteringFieldInfo info in _infos)
            {
                // For OpenProject, Attachments fields get no row at all, whatever their
                // visibility.
                if (isNoOrTaskBasedBugtracker == false && info.FieldType == FieldType.Attachments)
                {
                    continue;
                }

                if (info.IsVisible && (_isNew || info.FieldType == FieldType.Attachments || info.FieldType == FieldType.Description))
                {
                    AddDynamicBugField(info, createOneControl(info));
                }
            }
        }

        /// <summary>
        /// Maps each field type to an editor, disables or sets read-only as configured, and wires
        /// the change events to markAsModified. Any field type outside the handled set throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private Control createOneControl(ConfigureBugEnteringFieldInfo info)
        {
            Control control;

            switch (info.FieldType)
            {
                case FieldType.Integer:
                    // The full Int32 range is allowed, so the (int) cast in storeOneControl cannot
                    // overflow.
                    control = new NumericUpDown
                    {
                        Enabled = !info.IsReadOnly,
                        Minimum = Int32.MinValue,
                        Maximum = Int32.MaxValue
                    };
                    ((NumericUpDown)control).ValueChanged += (_, _) => markAsModified();
                    break;

                case FieldType.Type:
                    control = new MyComboBoxEdit();
                    control.Enabled = !info.IsReadOnly;
                    ((MyComboBoxEdit)control).Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
                    ((MyComboBoxEdit)control).Properties.DropDownRows = 15;
                    // Items are pairs. storeOneControl and fillOneControl treat the second element
                    // as the stored value and the first as a fallback match.
                    if (info.ListValues != null)
                    {
                        foreach (MyTuple<string, string> item in info.ListValuesClean)
                        {
                            ((MyComboBoxEdit)control).Properties.Items.Add(item);
                        }
                    }
                    control.TextChanged += (_, _) => markAsModified();
                    ((MyComboBoxEdit)control).SelectedIndexChanged += (_, _) => markAsModified();
                    break;

                case FieldType.MultiSelect:
                    // Items are checked individually. getFieldValue joins the checked values with
                    // ';', the same separator fillOneControl splits on.
                    control = new CheckedComboBoxEdit();
                    control.Enabled = !info.IsReadOnly;
                    ((CheckedComboBoxEdit)control).Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
                    ((CheckedComboBoxEdit)control).Properties.SeparatorChar = ';';
                    ((CheckedComboBoxEdit)control).Properties.DropDownRows = 15;
                    ((CheckedComboBoxEdit)control).Properties.SelectAllItemVisible = false;
                    if (info.ListValues != null)
                    {
                        foreach (MyTuple<string, string> item in info.ListValuesClean)
                        {
                            ((CheckedComboBoxEdit)control).Properties.Items.Add(item);
                        }
                    }
                    control.TextChanged += (_, _) => markAsModified();
                    ((CheckedComboBoxEdit)control).EditValueChanged += (_, _) => markAsModified();
                    break;

                // Lists every attachment as a pair of its readable name and its ID in
                // invariant-culture text. setFieldValue parses that ID text back to decide which
                // attachments to keep.
                case FieldType.Attachments:
                    control = new CheckedComboBoxEdit();
                    control.Enabled = !info.IsReadOnly;
                    ((CheckedComboBoxEdit)control).Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
                    ((CheckedComboBoxEdit)control).Properties.SeparatorChar = ';';
                    ((CheckedComboBoxEdit)control).Properties.DropDownRows = 15;
                    ((CheckedComboBoxEdit)control).Properties.SelectAllItemVisible = false;
                    if (_attachments != null)
                    {
                        foreach (Attachment attachment in _attachments)
                        {
                            ((CheckedComboBoxEdit)control).Properties.Items.Add(new MyTuple<string, string>(attachment.UserReadableName, attachment.ID.ToString(CultureInfo.InvariantCulture)));
                        }
                    }
                    control.TextChanged += (_, _) => markAsModified();
                    ((CheckedComboBoxEdit)control).EditValueChanged += (_, _) => markAsModified();
                    break;

                case FieldType.String:
                case FieldType.Description:
                case FieldType.Summary:
                    // More than one line gives a wrapping multi-line memo whose height
                    // UpdateDynamicBugMetrics later fixes. Otherwise a single-line text edit is
                    // used.
                    if (info.HeightInLines > 1)
                    {
                        MyMemoEdit memoControl = new MyMemoEdit();
                        control = memoControl;
                        ((MyMemoEdit)control).Properties.ReadOnly = info.IsReadOnly;
                        ((MyMemoEdit)control).Properties.AcceptsReturn = true;
                        ((MyMemoEdit)control).Properties.WordWrap = true;
                        ((MyMemoEdit)control).Properties.ScrollBars = ScrollBars.Vertical;
                        control.TextChanged += (_, _) => markAsModified();
                    }
                    else
                    {
                        DynamicBugTextEdit textControl = new DynamicBugTextEdit();
                        control = textControl;
                        ((TextEdit)control).Properties.ReadOnly = info.IsReadOnly;
                        control.TextChanged += (_, _) => markAsModified();
                    }

                    break;

                case FieldType.Date:
                    // The checkbox gives the picker an unset state. storeOneControl stores an
                    // empty string when it is unchecked.
                    control = new DateTimePicker
                    {
                        Enabled = !info.IsReadOnly,
                        ShowCheckBox = true
                    };
                    ((DateTimePicker)control).ValueChanged += (_, _) => markAsModified();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The field info in Tag is how fillAllControls, StoreToItem and
            // AreAllRequiredFieldsFilled find the definition behind each editor.
            control.Tag = info;
            _fieldEditors.Add(control);
            return control;
        }

        /// <summary>
        /// Pushes the effective default, or the stored summary, description or attachments, into
        /// one editor. The cast in each branch relies on createOneControl having built the matching
        /// editor type for that field type.
        /// </summary>
        private void fillOneControl(Control control, ConfigureBugEnteringFieldInfo info)
        {
            string defaultValue = getEffectiveDefaultValue(info);

            switch (info.FieldType)
            {
                case FieldType.Integer:
                    ((NumericUpDown)control).Value = defaultValue.ToInt32();
                    break;

                case FieldType.String:
                    control.Text = defaultValue;
                    break;

                case FieldType.Summary:
                    // Summary and Description ignore the default value and show the texts passed
                    // to SetAdvancedSettings.
                    control.Text = _summary;
                    break;

                case FieldType.Description:
                    control.Text = _description;
                    break;

                // Matches the default against the item values first and only then against the
                // display texts, both case-insensitively. So with items ("High","2") a default of
                // "2" or "high" selects the same item. With no match, nothing is selected.
                case FieldType.Type:
                    MyComboBoxEdit comboBox = (MyComboBoxEdit)control;
                    if (!String.IsNullOrEmpty(defaultValue))
                    {
                        bool found = false;
                        foreach (MyTuple<string, string> item in comboBox.Properties.Items)
                        {
                            if (String.Compare(item.Item2, defaultValue, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                comboBox.SelectedItem = item;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            foreach (MyTuple<string, string> item in comboBox.Properties.Items)
                            {
                                if (String.Compare(item.Item1, defaultValue, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    comboBox.SelectedItem = item;
                                    return;
                                }
                            }
                        }
                    }
                    break;

                case FieldType.MultiSelect:
                    {
                        CheckedComboBoxEdit checkedComboBox = (CheckedComboBoxEdit)control;
                        if (!String.IsNullOrEmpty(defaultValue))
                        {
                            // Newline, line feed and ';' all separate entries, and entries are
                            // trimmed with blanks dropped. For example "a; b\nc" becomes "a", "b",
                            // "c", and each is checked by value first and by display text second.
                            string[] items = defaultValue.Split(new[] { Environment.NewLine, "\n", ";" }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                            foreach (string item in items)
                            {
                                bool any = false;
                                foreach (CheckedListBoxItem guiItem in checkedComboBox.Properties.Items)
                                {
                                    if (String.Compare(((MyTuple<string, string>)guiItem.Value).Item2, item, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        guiItem.CheckState = CheckState.Checked;
                                        any = true;
                                        break;
                                    }
                                }
                                if (!any)
                                {
                                    foreach (CheckedListBoxItem guiItem in checkedComboBox.Properties.Items)
                                    {
                                        if (String.Compare(((MyTuple<string, string>)guiItem.Value).Item1, item, StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            guiItem.CheckState = CheckState.Checked;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }

                case FieldType.Attachments:
                    {
                        CheckedComboBoxEdit comboBoxAttachments = (CheckedComboBoxEdit)control;
                        // Checks every attachment in the collection against the items built from
                        // the same collection, comparing IDs as invariant-culture text.
                        if (_attachments != null && _attachments.Count > 0)
                        {
                            AttachmentCollection attachments = _attachments;
                            bool any = false;
                            foreach (Attachment item in attachments)
                            {
                                foreach (CheckedListBoxItem guiItem in comboBoxAttachments.Properties.Items)
                                {
                                    if (String.Compare(((MyTuple<string, string>)guiItem.Value).Item2, item.ID.ToString(CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        guiItem.CheckState = CheckState.Checked;
                                        any = true;
                                        break;
                                    }
                                }
                                if (!any)
                                {
                                    foreach (CheckedListBoxItem guiItem in comboBoxAttachments.Properties.Items)
                                    {
                                        if (String.Compare(((MyTuple<string, string>)guiItem.Value).Item2, item.ID.ToString(CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            guiItem.CheckState = CheckState.Checked;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                // A parsed date outside the picker's range leaves the value alone and unchecks the
                // picker, so the field then stores as empty.
                case FieldType.Date:
                    DateTimePicker dateControl = (DateTimePicker)control;
                    DateTime dateValue = defaultValue.ToDateTime();
                    bool inBounds = dateValue >= dateControl.MinDate && dateValue <= dateControl.MaxDate;
                    if (inBounds)
                    {
                        dateControl.Value = dateValue;
                    }
                    dateControl.Checked = inBounds;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Height the table needs at its current width, or 0 before the panel exists.
        /// </summary>
        internal int PreferredFieldContentHeight =>
            fieldTablePanel?.GetPreferredSize(new Size(fieldTablePanel.Width, 0)).Height ?? 0;

        /// <summary>
        /// The table docks to the top and auto-sizes inside a filling scroll host, so a tall field
        /// list scrolls instead of being clipped. Labels get 28% of the width and editors 72%.
        /// </summary>
        private void InitializeDynamicBugLayout()
        {
            XtraScrollableControl scrollControl = new XtraScrollableControl() { Name = "dynamicBugFieldsScroll", Dock = DockStyle.Fill, AutoScroll = true };
            fieldTablePanel = new TablePanel() { Name = "dynamicBugFieldsTablePanel", Dock = DockStyle.Top, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Padding = Padding.Empty, Margin = Padding.Empty };
            fieldTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 28f));
            fieldTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 72f));
            // Every change in table size refreshes the scroll host's minimum size.
            fieldTablePanel.SizeChanged += (_, _) => QueueDynamicBugScrollLayout();
            scrollControl.Controls.Add(fieldTablePanel);
            Controls.Add(scrollControl);
        }
        /// <summary>
        /// Appends one auto-sized row. The row index makes the label and editor names unique, for
        /// example "dynamicBugFieldLabel3" and "dynamicBugFieldEditor3".
        /// </summary>
        private void AddDynamicBugField(ConfigureBugEnteringFieldInfo info, Control editor)
        {
            int row = fieldTablePanel.Rows.Count;
            fieldTablePanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
            MyLabelControl label = new MyLabelControl()
            {
                Text = (info.Name ?? String.Empty) + ":",
                Name = "dynamicBugFieldLabel" + row.ToString(CultureInfo.InvariantCulture),
                Font = Font
            };
            editor.Name = "dynamicBugFieldEditor" + row.ToString(CultureInfo.InvariantCulture);
            editor.Font = Font;
            // The 3-pixel top pad roughly aligns the label text with the editor text. Both cells
            // keep a 10-pixel gap below each row.
            DialogTableLayout.AddCell(fieldTablePanel, label, row, 0, new Padding(0, 3, 12, 10));
            DialogTableLayout.AddCell(fieldTablePanel, editor, row, 1, new Padding(0, 0, 0, 10));
        }

        /// <summary>
        /// Reapplies the control's font to the table, the editors, the DevExpress appearance states
        /// and the labels, and fixes each memo's height to a whole number of lines. It runs after a
        /// rebuild, a font change or a DPI change.
        /// </summary>
        private void UpdateDynamicBugMetrics()
        {
            if (fieldTablePanel == null)
            {
                return;
            }

            fieldTablePanel.Font = Font;
            // A line is at least 24 logical units, or the measured text height plus 6. At 96 DPI
            // with "Ag" measuring 17 pixels, max(24, 23) gives 24.
            int singleLineHeight = Math.Max(LogicalToDeviceUnits(24), TextRenderer.MeasureText("Ag", Font).Height + LogicalToDeviceUnits(6));

            foreach (Control editor in _fieldEditors)
            {
                editor.Font = Font;
                if (editor is BaseEdit edit)
                {
                    // Normal, read-only and disabled appearances all get the font, so a read-only
                    // or disabled editor renders at the same size.
                    edit.Properties.Appearance.Font = Font;
                    edit.Properties.Appearance.Options.UseFont = true;
                    edit.Properties.AppearanceReadOnly.Font = Font;
                    edit.Properties.AppearanceReadOnly.Options.UseFont = true;
                    edit.Properties.AppearanceDisabled.Font = Font;
                    edit.Properties.AppearanceDisabled.Options.UseFont = true;
                }
                // Height is pinned by setting both minimum and maximum. For example, HeightInLines
                // 3 with a 24-pixel line gives exactly 72 pixels.
                if (editor is MemoEdit && editor.Tag is ConfigureBugEnteringFieldInfo info)
                {
                    int height = Math.Max(1, info.HeightInLines) * singleLineHeight;
                    editor.MinimumSize = new Size(0, height);
                    editor.MaximumSize = new Size(Int32.MaxValue, height);
                }
            }

            foreach (LabelControl label in fieldTablePanel.Controls.OfType<LabelControl>())
            {
                label.Font = label.Appearance.Font = Font;
                label.Appearance.Options.UseFont = true;
            }

            fieldTablePanel.PerformLayout();
            QueueDynamicBugScrollLayout();
        }

        /// <summary>
        /// Defers the scroll-size update until the current layout pass has finished. It does
        /// nothing before the handle exists, after disposal, or while an update is already pending.
        /// </summary>
        private void QueueDynamicBugScrollLayout()
        {
            if (!IsHandleCreated || IsDisposed || _scrollLayoutQueued)
            {
                return;
            }

            _scrollLayoutQueued = true;
            BeginInvoke((Action)(() =>
            {
                // Cleared first, so a size change during the callback can queue a fresh update.
                _scrollLayoutQueued = false;
                if (IsDisposed)
                {
                    return;
                }

                if (fieldTablePanel?.Parent is XtraScrollableControl scrollControl)
                {
                    // The minimum scroll height is set to the table height, so the host shows a
                    // vertical scrollbar when the rows exceed the visible area.
                    scrollControl.AutoScrollMinSize = new Size(0, fieldTablePanel.Height);
                    scrollControl.PerformLayout();
                }
            }));
        }

        /// <summary>
        /// Font changes from the parent or from scaling resize the rows through the same metrics
        /// path.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateDynamicBugMetrics();
        }

        protected override void OnDpiChangedAfterParent(EventArgs e)
        {
            base.OnDpiChangedAfterParent(e);
            UpdateDynamicBugMetrics();
        }

        /// <summary>
        /// Reads one editor back into a string and hands it to setFieldValue, which decides where
        /// it is stored.
        /// </summary>
        private void storeOneControl(Control control, ConfigureBugEnteringFieldInfo info)
        {
            string result;
            switch (info.FieldType)
            {
                case FieldType.Integer:
                    // The picker allows no fractions by default, so the cast only drops a zero
                    // fraction.
                    result = Convert.ToString((int)((NumericUpDown)control).Value);
                    break;

                case FieldType.String:
                case FieldType.Description:
                case FieldType.Summary:
                    // Text is trimmed, so leading and trailing whitespace is never stored.
                    result = control.Text.Trim();
                    break;

                case FieldType.Type:
                    MyComboBoxEdit comboBox = (MyComboBoxEdit)control;
                    // With no selection, the text is used, which is normally empty because typing
                    // is disabled. With a selection, the stored value is preferred, then the
                    // display text.
                    MyTuple<string, string> selectedValue = (MyTuple<string, string>)comboBox.SelectedItem;
                    if (selectedValue == null)
                    {
                        result = control.Text.Trim();
                    }
                    else
                    {
                        result = selectedValue.Item2 ?? selectedValue.Item1 ?? control.Text.Trim();
                    }
                    break;

                case FieldType.MultiSelect:
                case FieldType.Attachments:
                    result = getFieldValue((CheckedComboBoxEdit)control);
                    break;
                case FieldType.Date:
                    DateTimePicker dtp = (DateTimePicker)control;
                    // Uses the current culture's short date pattern. An unchecked picker stores an
                    // empty string.
                    result = dtp.Checked ? dtp.Value.ToShortDateString() : String.Empty;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            setFieldValue(info, result);
        }

        /// <summary>
        /// Joins the checked items' values with ';', falling back to the display text when a value
        /// is null. For example, checking ("Bug","1") and ("Task",null) gives "1;Task". Nothing
        /// checked gives an empty string.
        /// </summary>
        private static string getFieldValue(CheckedComboBoxEdit d)
        {
            List<string> values = new List<string>();
            foreach (CheckedListBoxItem item in d.Properties.Items)
            {
                if (item.CheckState == CheckState.Checked)
                {
                    (string v1, string? v2) = (MyTuple<string, string>)item.Value;
                    values.Add(v2 ?? v1);
                }
            }
            return String.Join(";", values.ToArray());
        }

        /// <summary>
        /// Routes a value to its destination: the summary, the description, the attachment
        /// collection or the advanced settings keyed by symbolic name.
        /// </summary>
        private void setFieldValue(ConfigureBugEnteringFieldInfo info, string value)
        {
            switch (info.FieldType)
            {
                case FieldType.Description:
                    _description = value;
                    break;

                case FieldType.Summary:
                    _summary = value;
                    break;

                case FieldType.Attachments:
                    {
                        // A null value is treated as no IDs, so every attachment is then removed.
                        string[] items = value?.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();
                        // Resets every keep flag first, so only IDs in the value survive the
                        // RemoveAll below.
                        _attachments.ForEach(x => x.Tag = false);
                        foreach (string item in items)
                        {
                            int id = item.ToInt32();
                            _attachments.ForEach(x =>
                                                 {
                                                     if (x.ID == id)
                                                     {
                                                         x.Tag = true;
                                                     }
                                                 });
                        }
                        // Removes unchecked attachments from the caller's collection in place.
                        // GetAttachments returns that same trimmed collection.
                        _attachments.RemoveAll(x => x.Tag.ToBoolean() == false);
                        break;
                    }

                case FieldType.String:
                case FieldType.Type:
                case FieldType.MultiSelect:
                case FieldType.Integer:
                case FieldType.Date:
                    // The plain indexer adds a missing key or overwrites an existing one under the
                    // exact symbolic name.
                    _advancedSettings[info.SymbolicName] = value;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Must be called before reading the getters. The first pass stores each editor's value.
        /// The second pass gives every field skipped by createAllControls's visibility test its
        /// effective default, so hidden fields still end up with a value. A hidden Attachments
        /// field passes its default through the ID filter above.
        /// </summary>
        public void StoreToItem()
        {
            foreach (Control control in _fieldEditors)
            {
                if (control.Tag is ConfigureBugEnteringFieldInfo info)
                {
                    storeOneControl(control, info);
                }
            }

            foreach (ConfigureBugEnteringFieldInfo info in _infos)
            {
                // Exactly the negation of the row-creation condition in createAllControls, apart
                // from the OpenProject attachments skip.
                if (!info.IsVisible || (!_isNew && info.FieldType != FieldType.Attachments && info.FieldType != FieldType.Description))
                {
                    setFieldValue(info, getEffectiveDefaultValue(info));
                }
            }
        }

        private void fillAllControls()
        {
            foreach (Control control in _fieldEditors)
            {
                if (control.Tag is ConfigureBugEnteringFieldInfo info)
                {
                    fillOneControl(control, info);
                }
            }
        }

        /// <summary>
        /// Stops at the first editor whose required field still holds its empty value. When there
        /// are no editors, it returns true.
        /// </summary>
        public bool AreAllRequiredFieldsFilled()
        {
            foreach (Control control in _fieldEditors)
            {
                if (control.Tag is ConfigureBugEnteringFieldInfo info && !isOneControlRequiredFilled(control, info))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Fields not marked as required always count as filled. Summary, Description and
        /// Attachments compare against null instead of the configured empty value.
        /// </summary>
        private bool isOneControlRequiredFilled(Control control, ConfigureBugEnteringFieldInfo info)
        {
            string emptyValue = getEffectiveEmptyValue(info);

            if (info.InputRequired)
            {
                switch (info.FieldType)
                {
                    case FieldType.Integer:
                        return ((NumericUpDown)control).Value != emptyValue.ToInt32();

                    case FieldType.String:
                        return !SybeNixStringHelper.IsEqualLazy(control.Text, emptyValue);

                    case FieldType.Summary:
                    case FieldType.Description:
                        return !SybeNixStringHelper.IsEqualLazy(control.Text, null);

                    case FieldType.Type:
                        // Compares the selected item's value, which is null when nothing is
                        // selected, against the empty value.
                        return !SybeNixStringHelper.IsEqualLazy((((MyComboBoxEdit)control).SelectedItem as MyTuple<string, string>)?.Item2, emptyValue);

                    case FieldType.MultiSelect:
                        return !SybeNixStringHelper.IsEqualLazy(getFieldValue((CheckedComboBoxEdit)control), emptyValue);

                    case FieldType.Attachments:
                        return !SybeNixStringHelper.IsEqualLazy(getFieldValue((CheckedComboBoxEdit)control), null);

                    case FieldType.Date:
                        DateTimePicker dateControl = (DateTimePicker)control;
                        DateTime dateEmpty = emptyValue.ToDateTime();
                        // An unchecked picker never satisfies a required date, and neither does a
                        // date equal to the parsed empty value.
                        return dateControl.Checked && dateControl.Value != dateEmpty;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return true;
        }

        /// <summary>
        /// Editor change events refresh the UI only after initialization has finished.
        /// </summary>
        private void markAsModified()
        {
            if (!_isInitializing)
            {
                UpdateUI();
            }
        }

        /// <summary>
        /// Text editor for single-line fields. Once loaded, outside the designer, it takes its menu
        /// manager from the hosting form.
        /// </summary>
        private sealed class DynamicBugTextEdit : ExtendedManagedCueTextEdit
        {
            protected override void OnLoaded()
            {
                base.OnLoaded();
                if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
                {
                    MenuManager = MyXtraForm.CheckGetMenuBarManager(this);
                }
            }
        }
    }
}
