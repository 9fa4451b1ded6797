/*
 * Dialog that edits one ConfigureBugEnteringFieldInfo entry of a
 * ConfigureBugEnteringFieldInfoCollection. Initialize must be called before the form loads,
 * because Load reads both the collection and the entry. Load restores the saved window state,
 * fills the type and field lists, copies the entry into the controls and runs updateUI. Every edit
 * event goes through updateUI, which enables or hides controls by field type and decides whether
 * OK is allowed. OK copies the controls back into the same entry object. For list types, the list
 * values can be fetched from the bug tracker through a link, and results are cached per field key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomSpinEdit;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Specialized;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.Helper.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using Enum = System.Enum;
using Environment = System.Environment;
using HyperLinkEdit = ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyHyperLinkEdit;
using TextBoxBase = ExtendedControlsLibrary.Skinning.CustomMemoEdit.MyMemoEdit;

namespace SybeNix.Main.BugTracker.Settings;

public partial class ConfigureBugEnteringFieldInfoEditForm : ExtendedFormBase
{
    #region Private Fields

    /// <summary>
    /// The entry being edited. fillControlsToItem writes into this same object, so the caller sees
    /// the changes after OK.
    /// </summary>
    private ConfigureBugEnteringFieldInfo _bugEnteringFieldInfo = null!;
    /// <summary>
    /// Values from the last lookup. It is null when no lookup is possible, and an empty array after
    /// a lookup that failed or returned nothing.
    /// </summary>
    private DorbevanListItem[]? _cachedListDefaults;
    private ConfigureBugEnteringFieldInfoCollection _fieldInfos = null!;
    /// <summary>
    /// Stops updateUI from re-entering itself. updateUI sets fieldComboBox.SelectedIndex, and that
    /// control's events call updateUI.
    /// </summary>
    private bool _insideUpdateUI;
    /// <summary>
    /// The field key the cache belongs to; a new lookup runs only when the key differs.
    /// </summary>
    private string? _previousKey;
    /// <summary>
    /// Looked up once. It stays null while there is no current provider, and the lookup is retried
    /// on the next read, which returns 0 meanwhile.
    /// </summary>
    private int? _projectIDCache;
    private string[] _supportedAdvancedSettingNames = null!;

    #endregion

    #region Constructor

    public ConfigureBugEnteringFieldInfoEditForm()
    {
        InitializeComponent();
        InitializeBugFieldLayout();
    }

    #endregion

    /// <summary>
    /// List values can be looked up only when both the API and the project property provider exist.
    /// </summary>
    protected virtual bool HasBugFieldDefaultsSource =>
        _fieldInfos.BugTrackerApi != null && _fieldInfos.ProjectPropertyGridProvider != null;

    protected virtual int GetBugFieldProjectId()
    {
        if (!_projectIDCache.HasValue && _fieldInfos.CurrentProvider != null)
        {
            _projectIDCache = _fieldInfos.CurrentProvider.LookupBugTrackerProjectID();
        }

        return _projectIDCache ?? 0;
    }

    /// <summary>
    /// Asks the bug tracker for the list values of one setting key in the current project, passing
    /// along the provider's advanced settings. Only checkGetCanFillListValues calls this, and its
    /// catch handles any failure.
    /// </summary>
    protected virtual DorbevanListItem[] ReadBugFieldDefaults(string key)
    {
        return _fieldInfos.BugTrackerApi!.GetListValues(
            new FieldListValuesInformation
            {
                ProjectID = bugTrackerProjectID,
                SettingKey = key,
                AdvancedSettings = _fieldInfos.CurrentProvider!.LookupBugTrackerAdvancedSettings()
            }).Values;
    }

    #region Private Properties

    /// <summary>
    /// Types that show read-only text, or the workaround check box, have no linked field. Requires
    /// a type to be selected.
    /// </summary>
    private bool couldFieldBeEnabled
    {
        get
        {
            var fieldType = (FieldTypeWrapper)typeComboBox.SelectedItem;
            return fieldType.FieldType != FieldType.ReadOnlyText
                   && fieldType.FieldType != FieldType.ReadOnlyTextMultiline
                   && fieldType.FieldType != FieldType.WorkaroundCheckBox;
        }
    }

    private int bugTrackerProjectID => GetBugFieldProjectId();

    #endregion

    #region Public Methods

    /// <summary>
    /// Must run before the form is shown. In child mode the editors for type, name, field, height,
    /// visibility and input-required are disabled, and the read-only box is hidden. updateUI keeps
    /// the field and height editors disabled in that mode.
    /// </summary>
    public void Initialize(ConfigureBugEnteringFieldInfoCollection fieldInfos, ConfigureBugEnteringFieldInfo bugEnteringFieldInfo, string[] supportedAdvancedSettingNames)
    {
        _fieldInfos = fieldInfos;
        _bugEnteringFieldInfo = bugEnteringFieldInfo;
        _supportedAdvancedSettingNames = supportedAdvancedSettingNames;
        if (_fieldInfos.IsChildMode)
        {
            nameTextBox.Enabled = false;
            typeComboBox.Enabled = false;
            fieldComboBox.Enabled = false;
            lineHeightControl.Enabled = false;
            readOnlyCheckBox.Visible = false;
            visibleCheckBox.Enabled = false;
            inputRequiredCheckEdit.Enabled = false;
        }
    }

    #endregion

    #region Private Methods

    #region Event handlers

    private void TestResultFieldInfoEditForm_Load(object sender, EventArgs e)
    {
        // The lists are filled before fillItemToControls, because it selects the entry's type by
        // searching the list items.
        UpdateBugFieldMetrics();
        WinFormsPersistanceHelper.RestoreState(this);

        CenterToParent();

        initiallyFillLists();
        fillItemToControls();

        updateUI();
    }

    private void TestResultFieldInfoEditForm_FormClosed(object sender, FormClosedEventArgs e)
    {
        WinFormsPersistanceHelper.SaveState(this);
    }

    private void buttonOK_Click(object sender, EventArgs e)
    {
        fillControlsToItem();
    }

    private void typeComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        updateUI();
    }

    private void lineHeightControl_ValueChanged(object sender, EventArgs e)
    {
        updateUI();
    }

    private void nameTextBox_TextChanged(object sender, EventArgs e)
    {
        updateUI();
    }

    private void fieldTextBox_TextChanged(object sender, EventArgs e)
    {
        updateUI();
    }

    private void defaultValueTextBox_TextChanged(object sender, EventArgs e)
    {
        updateUI();
    }

    private void listValuesTextBox_TextChanged(object sender, EventArgs e)
    {
        updateUI();
    }

    private void readOnlyCheckBox_CheckedChanged(object sender, EventArgs e)
    {
        updateUI();
    }

    private void visibleCheckBox_CheckedChanged(object sender, EventArgs e)
    {
        updateUI();
    }

    private void fillListValuesHyperLinkEdit_OpenLink(object sender, OpenLinkEventArgs e)
    {
        // Marks the click as handled so the editor does not open it as a link; the handler fills
        // the list box instead.
        e.Handled = true;
        using (new WaitCursor(this))
        {
            listValuesTextBox.Text = string.Empty;

            // With no cached values, the box is simply left empty.
            if (_cachedListDefaults != null && _cachedListDefaults.Length > 0)
            {
                var newListValues = new StringBuilder();

                foreach (var listItem in _cachedListDefaults)
                {
                    // Each cached item becomes one line that combines its name and value. Empty
                    // results are skipped, and the final Trim removes the last line break.
                    var fromValuesOrAlisases = BugTrackerHelper.CombineAdvancedSettingValue(listItem.Name, listItem.Value);
                    if (!string.IsNullOrEmpty(fromValuesOrAlisases) && fromValuesOrAlisases.Length > 0)
                    {
                        newListValues.AppendLine(fromValuesOrAlisases);
                    }
                }

                listValuesTextBox.Text = newListValues.ToString().Trim();
            }
        }
    }

    private void inputRequiredCheckEdit_CheckedChanged(object sender, EventArgs e)
    {
        updateUI();
    }

    #endregion

    private bool checkGetCanFillListValues()
    {
        // A lookup needs a type that can have a field, a non-empty field key, a defaults source,
        // and either a positive project ID or an Azure DevOps provider with a project ID. Because
        // && binds tighter than ||, the last clause is a single condition. Otherwise the cache is
        // cleared, so the next valid state fetches again.
        if (!couldFieldBeEnabled ||
            string.IsNullOrEmpty(fieldComboBox.Text.Trim()) ||
            !HasBugFieldDefaultsSource ||
            bugTrackerProjectID <= 0 && _fieldInfos.ProjectPropertyGridProvider is not { BugtrackerType: BugTrackerType.AzureDevOps, AzureDevOpsProjectId: not null })
        {
            _cachedListDefaults = null;
            _previousKey = null;
            return false;
        }

        var key = fieldComboBox.Text.Trim();
        // Fetches only for a new key, so edits that leave the trimmed key unchanged do not query
        // again.
        if (_previousKey == null || key != _previousKey)
        {
            try
            {
                _cachedListDefaults = ReadBugFieldDefaults(key);
                _previousKey = key;
            }
            catch (Exception exception)
            {
                // A failure caches an empty array under the key. The link then stays hidden, and
                // no retry happens until the key changes.
                LogCentral.Current.LogWarn("Intentionally silently ignoring exception from bug tracker while trying to retrieve list of values.", exception);
                _cachedListDefaults = [];
                _previousKey = key;
            }
        }

        return _cachedListDefaults is { Length: > 0 };
    }

    #region FieldTypeWrapper class

    /// <summary>
    /// Combo box item for a field type. ToString returns the enum description, so the list shows
    /// readable names.
    /// </summary>
    private class FieldTypeWrapper(FieldType fieldType)
    {
        public FieldType FieldType { get; } = fieldType;

        public bool CanMultiLine => FieldType is FieldType.TextMultiline or FieldType.ReadOnlyTextMultiline;

        public string FieldTypeName => StringHelper.GetEnumDescription(FieldType, true);

        public override string ToString() => FieldTypeName;
    }

    #endregion

    #endregion

    private void initiallyFillLists()
    {
        // Distinct drops duplicate values that enum aliases would add. The sort is ordinal, by
        // displayed description.
        var allFieldTypes = new List<FieldType>(((FieldType[])Enum.GetValues(typeof(FieldType))).Distinct());
        allFieldTypes.Sort((x, y) => string.CompareOrdinal(StringHelper.GetEnumDescription(x, true), StringHelper.GetEnumDescription(y, true)));

        this.typeComboBox.Properties.Items.Clear();
        foreach (FieldType fieldType in allFieldTypes)
        {
            // Types with a value up to WorkaroundCheckBox are offered only if no other field in
            // the collection uses them. The entry's own type always stays selectable.
            bool hasEnoughUseAlready =
                fieldType != _bugEnteringFieldInfo.FieldType &&
                (fieldType <= FieldType.WorkaroundCheckBox &&
                 _fieldInfos.ContainsFieldType(fieldType));

            if (!hasEnoughUseAlready)
            {
                this.typeComboBox.Properties.Items.Add(new FieldTypeWrapper(fieldType));
            }
        }

        fieldComboBox.Properties.Items.Clear();
        // Item 0 is the none entry; fillItemToControls and updateUI rely on that index.
        fieldComboBox.Properties.Items.Add(Properties.Resources.ConfigureBugEnteringFieldInfoEditForm_initiallyFillLists__None_);
        foreach (var advancedSettingName in _supportedAdvancedSettingNames)
        {
            fieldComboBox.Properties.Items.Add(advancedSettingName);
        }
    }

    private void fillItemToControls()
    {
        var typeName = _bugEnteringFieldInfo.FieldTypeName;

        // The selection is cleared first. If no description matches the stored type name, nothing
        // is selected and updateUI disables OK.
        typeComboBox.SelectedIndex = -1;
        foreach (FieldTypeWrapper wrapper in typeComboBox.Properties.Items)
        {
            if (string.Compare(wrapper.FieldTypeName, typeName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                typeComboBox.SelectedItem = wrapper;
                break;
            }
        }

        // An empty symbolic name maps to the none entry. Otherwise the text is set directly, so a
        // name that is not in the list still appears.
        if (string.IsNullOrEmpty(_bugEnteringFieldInfo.SymbolicName))
        {
            fieldComboBox.SelectedIndex = 0;
        }
        else
        {
            fieldComboBox.Text = _bugEnteringFieldInfo.SymbolicName;
        }

        nameTextBox.Text = _bugEnteringFieldInfo.Name;
        lineHeightControl.Value = _bugEnteringFieldInfo.HeightInLines;
        readOnlyCheckBox.Checked = _bugEnteringFieldInfo.IsReadOnly;
        visibleCheckBox.Checked = _bugEnteringFieldInfo.IsVisible;
        inputRequiredCheckEdit.Checked = _bugEnteringFieldInfo.InputRequired;
        defaultValueTextBox.Text = _bugEnteringFieldInfo.DefaultValue;
        // Stored list values are shown one per line.
        listValuesTextBox.Text = _bugEnteringFieldInfo.ListValues == null ? string.Empty : string.Join(Environment.NewLine, _bugEnteringFieldInfo.ListValues);
    }

    private void fillControlsToItem()
    {
        var fieldType = (FieldTypeWrapper)typeComboBox.SelectedItem;
        _bugEnteringFieldInfo.FieldType = fieldType.FieldType;
        // Only multiline types keep the spin edit's height; all other types save 1.
        _bugEnteringFieldInfo.HeightInLines = fieldType.CanMultiLine ? (int)lineHeightControl.Value : 1;
        _bugEnteringFieldInfo.IsReadOnly = readOnlyCheckBox.Checked;
        _bugEnteringFieldInfo.IsVisible = visibleCheckBox.Checked;
        _bugEnteringFieldInfo.InputRequired = inputRequiredCheckEdit.Checked;
        _bugEnteringFieldInfo.DefaultValue = defaultValueTextBox.Text.Trim();
        _bugEnteringFieldInfo.Name = nameTextBox.Text.Trim();
        // Split drops empty lines, so "a", a blank line and "b" save as two values. A line holding
        // only spaces is kept.
        _bugEnteringFieldInfo.ListValues = listValuesTextBox.Text.Trim().Split([Environment.NewLine], StringSplitOptions.RemoveEmptyEntries);
        // Types without a linked field save an empty symbolic name, whatever the combo box shows.
        _bugEnteringFieldInfo.SymbolicName = couldFieldBeEnabled ? fieldComboBox.Text.Trim() : string.Empty;
    }

    private void updateUI()
    {
        if (_insideUpdateUI)
        {
            return;
        }

        _insideUpdateUI = true;

        try
        {
            var fieldType = (FieldTypeWrapper)typeComboBox.SelectedItem;

            // The height can change only outside child mode, and only for multiline types.
            lineHeightControl.Enabled = !_fieldInfos.IsChildMode && typeComboBox.SelectedItem != null && fieldType.CanMultiLine;

            // With no type selected nothing else can be judged, so list entry, link and OK are all
            // turned off. The finally block still clears the guard.
            if (typeComboBox.SelectedItem == null)
            {
                listValuesTextBox.Enabled = false;
                fillListValuesHyperLinkEdit.Visible = false;
                buttonOK.Enabled = false;
                return;
            }

            listValuesTextBox.Enabled = fieldType.FieldType is FieldType.RadioButtons or FieldType.ComboBox;

            switch (fieldType.FieldType)
            {
                case FieldType.ReadOnlyText:
                case FieldType.ReadOnlyTextMultiline:
                case FieldType.WorkaroundCheckBox:
                {
                    // These types cannot link a field, so the field is reset to none and locked.
                    fieldComboBox.SelectedIndex = 0;
                    fieldComboBox.Enabled = false;
                    defaultValueTextBox.Enabled = false;
                    fillListValuesHyperLinkEdit.Visible = false;
                    break;
                }

                case FieldType.TextSingleline:
                case FieldType.TextMultiline:
                case FieldType.WorkTimeCheckBox:
                {
                    fieldComboBox.Enabled = !_fieldInfos.IsChildMode;
                    defaultValueTextBox.Enabled = true;
                    fillListValuesHyperLinkEdit.Visible = false;
                    break;
                }

                case FieldType.RadioButtons:
                case FieldType.ComboBox:
                {
                    fieldComboBox.Enabled = !_fieldInfos.IsChildMode;
                    defaultValueTextBox.Enabled = true;
                    // The link shows only when a lookup for the current key returned values.
                    fillListValuesHyperLinkEdit.Visible = checkGetCanFillListValues();
                    break;
                }

                default:
                {
                    // Any FieldType value not listed in this switch throws.
                    throw new ArgumentOutOfRangeException();
                }
            }

            // OK needs a name, a real field (not none) for types that can have one, a selected
            // type, a height of at least 1, and some list text for radio buttons and combo boxes.
            // For example, a ComboBox named Severity, linked to Priority, with an empty list keeps
            // OK disabled.
            buttonOK.Enabled = nameTextBox.Text.Trim().Length > 0 && (!couldFieldBeEnabled || !string.IsNullOrEmpty(fieldComboBox.Text.Trim()) && fieldComboBox.Text != (string)fieldComboBox.Properties.Items[0]) && typeComboBox.SelectedIndex >= 0 &&
                               lineHeightControl.Value >= 1 &&
                               (fieldType.FieldType != FieldType.ComboBox && fieldType.FieldType != FieldType.RadioButtons || listValuesTextBox.Text.Trim().Length > 0);
        }
        finally
        {
            _insideUpdateUI = false;
        }
    }
}
