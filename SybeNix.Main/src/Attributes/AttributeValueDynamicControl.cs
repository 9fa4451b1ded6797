/*
 * Shows one attribute's value in an editor chosen by the type of its style field, and keeps that
 * value as text. Initialize disposes any earlier editor, builds a new one through CreateEditor,
 * and carries the value across. Bind wires each editing control by pointing the shared
 * _getValue/_setValue delegates at it and forwarding its EditValueChanged to ValueChanged.
 * KeepValue does the same for links, buttons and menus, which cannot edit the value, by holding
 * the text in a closure. Value reads and writes only through those delegates, so it always
 * reflects the editor built last.
 */
using System.Globalization;
using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.Main.Attributes;

/// <summary>What an attribute value editor reports when its value changes.</summary>
public sealed class PromotedAttributeValueChangedEventArgs(Attribute attribute, string value) : EventArgs
{
    public Attribute Attribute { get; } = attribute;

    public string Value { get; } = value;
}

/// <summary>
/// Edits one attribute value with the editor its style field's type asks for (text, multi-line text, password,
/// date, check box, drop-down list, multi-select list, number, links and buttons); an attribute without a style
/// field gets a multi-line text box. The value is kept as text, as the attribute stores it.
/// </summary>
public class AttributeValueDynamicControl : ExtendedUserControlBase
{
    private Control _editor;
    /// <summary>
    /// Until Initialize binds an editor, Value reads as empty text and anything written to it is
    /// dropped.
    /// </summary>
    private Func<string> _getValue = () => string.Empty;
    private Action<string> _setValue = _ => { };
    /// <summary>
    /// Kept apart from the editor so that Initialize can apply it again to each new editor.
    /// </summary>
    private bool _isReadOnly;

    public event EventHandler<PromotedAttributeValueChangedEventArgs> ValueChanged;

    public Attribute Attribute { get; private set; }

    /// <summary>Multi-line editors take the height they are given; the others their own.</summary>
    public bool FillsAvailableHeight { get; private set; }

    /// <summary>The width the editor needs: its own for check boxes, links and buttons, 120 logical pixels for text.</summary>
    public int MinimumContentWidth => _editor is BaseEdit and not CheckEdit ? LogicalToDeviceUnits(120) : _editor?.GetPreferredSize(Size.Empty).Width ?? 0;

    public bool IsReadOnly
    {
        get => _isReadOnly;
        set
        {
            _isReadOnly = value;
            // Only BaseEdit editors take read-only; link, button and menu controls stay clickable.
            if (_editor is BaseEdit edit) edit.Properties.ReadOnly = value;
        }
    }

    public string Value
    {
        get => _getValue();
        // Null becomes empty text, so no bound setter ever receives null; the multi-select setter
        // splits the text without checking for null.
        set => _setValue(value ?? string.Empty);
    }

    /// <summary>Builds the editor for the attribute; the promoted-attributes panel that holds it, or null.</summary>
    public void Initialize(Attribute attribute, PromotedAttributesControl owner)
    {
        // On the first call the attribute's stored value is used. On later calls the old editor's
        // current text is read through the still-bound getter before that editor is replaced, so
        // edits survive a rebuild.
        var value = Attribute == null ? attribute?.Value : Value;
        Attribute = attribute;
        if (_editor != null)
        {
            Controls.Remove(_editor);
            _editor.Dispose();
        }
        _editor = CreateEditor(attribute?.AttributeStyleField?.FieldInfo);
        _editor.Dock = DockStyle.Fill;
        Controls.Add(_editor);
        // The new editor starts editable, so the stored read-only state is applied again before
        // the value is set.
        IsReadOnly = _isReadOnly;
        Value = value;
    }

    /// <summary>Throws an AttributeValidationException when a required field is empty.</summary>
    public void ValidateControl()
    {
        var fieldInfo = Attribute?.AttributeStyleField?.FieldInfo;
        // Only attributes with a style field can be required; text made only of whitespace counts
        // as empty.
        if (fieldInfo != null) AttributeValidationException.CheckThrow(fieldInfo.IsRequired && string.IsNullOrWhiteSpace(Value), fieldInfo);
    }

    /// <summary>Another editor of the same panel changed; no field type here depends on another's value.</summary>
    public void NotifyOtherValueChanged(AttributeValueDynamicControl sender, PromotedAttributeValueChangedEventArgs args)
    {
    }

    /// <summary>
    /// Value is read through the current getter, so the event carries the text as stored, e.g.
    /// "True" for a checked box.
    /// </summary>
    private void OnValueChanged() => ValueChanged?.Invoke(this, new PromotedAttributeValueChangedEventArgs(Attribute, Value));

    private Control CreateEditor(AttributeStyleFieldTypeInfoBase fieldInfo)
    {
        FillsAvailableHeight = false;
        // Each call resets the height and the fill flag to the single-line defaults, and only the
        // default case changes them. The first matching case wins, so the order of the cases
        // decides which editor a field type gets.
        Height = LogicalToDeviceUnits(24);
        switch (fieldInfo)
        {
            case AttributeStyleFieldTypeInfoNumericIntegerUpDown numeric:
                var spin = new SpinEdit();
                spin.Properties.IsFloatValue = false;
                spin.Properties.MinValue = numeric.MinValue;
                spin.Properties.MaxValue = numeric.MaxValue;
                // The spin value is cast to int, so the stored text is a plain invariant integer
                // such as "42".
                return Bind(spin, () => ((int)spin.Value).ToString(CultureInfo.InvariantCulture), s => spin.Value = ConvertHelper.ToInt32(s, 0));
            case AttributeStyleFieldTypeInfoDatePicker:
                var date = new DateEdit();
                // Dates are written in the invariant culture, so the stored text reads the same
                // under any UI language; empty text clears the editor.
                return Bind(date, () => date.EditValue is DateTime d ? d.ToString(CultureInfo.InvariantCulture) : string.Empty,
                    s => date.EditValue = string.IsNullOrEmpty(s) ? null : ConvertHelper.ToDateTime(s, DateTime.Now));
            case AttributeStyleFieldTypeInfoCheckBox checkBox:
                var check = new CheckEdit { Text = checkBox.LabelText };
                // Stored as "True" or "False".
                return Bind(check, () => check.Checked.ToString(), s => check.Checked = ConvertHelper.ToBoolean(s));
            case AttributeStyleFieldTypeInfoMultiSelectDropDownList multiSelect:
                var checkedList = new CheckedComboBoxEdit();
                foreach (var item in multiSelect.DropDownItems) checkedList.Properties.Items.Add(new CheckedListBoxItem(item));
                return Bind(checkedList, () => checkedList.EditValue as string ?? string.Empty, s =>
                {
                    // Text such as "A, B" with a comma separator splits into A and B after
                    // trimming, so items A and B are checked and all others are cleared.
                    // RefreshEditValue then rebuilds the edit value from the checks.
                    var selected = s.Split(checkedList.Properties.SeparatorChar).Select(v => v.Trim()).ToList();
                    foreach (CheckedListBoxItem item in checkedList.Properties.Items)
                        item.CheckState = selected.Contains(item.Value?.ToString()) ? CheckState.Checked : CheckState.Unchecked;
                    checkedList.RefreshEditValue();
                });
            case AttributeStyleFieldTypeInfoDropDownList dropDown:
                var combo = new ComboBoxEdit();
                combo.Properties.Items.AddRange(dropDown.DropDownItems);
                // When text is not enterable, the user can only pick one of the listed items.
                combo.Properties.TextEditStyle = dropDown.TextEnterable ? TextEditStyles.Standard : TextEditStyles.DisableTextEditor;
                return Bind(combo, () => combo.Text, s => combo.Text = s);
            case AttributeStyleFieldTypeInfoHyperLink link:
                return Link(link.LabelText, () => link.Url);
            case AttributeStyleFieldTypeInfoButton button:
                return Link(button.ButtonText, () => button.ActionUrl);
            case AttributeStyleFieldTypeInfoMenu menu:
                var menuButton = new DropDownButton { Text = menu.ButtonText };
                var strip = new ContextMenuStrip();
                foreach (var pair in menu.MenuItemPairs)
                {
                    var url = pair.Item2;
                    strip.Items.Add(pair.Item1, null, (_, _) => MainHost.Current.ShellExecute(url));
                }
                // The menu opens just below the button, aligned with its left edge.
                menuButton.Click += (_, _) => strip.Show(menuButton, new Point(0, menuButton.Height));
                return KeepValue(menuButton);
            case AttributeStyleFieldTypeInfoTextBoxSingleLinePassword:
                var password = new TextEdit();
                password.Properties.UseSystemPasswordChar = true;
                return Bind(password, () => password.Text, s => password.Text = s);
            case AttributeStyleFieldTypeInfoTextBoxSingleLine or AttributeStyleFieldTypeInfoEditableHyperLink or AttributeStyleFieldTypeInfoReadOnlyTextBoxSingleLineSqlSource:
                var text = new TextEdit();
                if (fieldInfo is AttributeStyleFieldTypeInfoReadOnlyTextBoxSingleLineSqlSource) text.Properties.ReadOnly = true;
                return Bind(text, () => text.Text, s => text.Text = s);
            default:
                // Multi-line text, the simple HTML editor, and attributes without a style field.
                FillsAvailableHeight = true;
                var memo = new MemoEdit();
                // Uses eighteen logical pixels per line, with at least three lines and five when
                // no field gives a count: HeightInLines 2 gives 54, and a missing field gives 90.
                Height = LogicalToDeviceUnits(18 * Math.Max(3, fieldInfo?.HeightInLines ?? 5));
                return Bind(memo, () => memo.Text, s => memo.Text = s);
        }
    }

    private Control Bind(BaseEdit editor, Func<string> getValue, Action<string> setValue)
    {
        _getValue = getValue;
        _setValue = setValue;
        // Raises ValueChanged on every change to the editor's edit value.
        editor.EditValueChanged += (_, _) => OnValueChanged();
        return editor;
    }

    /// <summary>A link or button that opens its address; the attribute's value stays as it was.</summary>
    private Control Link(string text, Func<string> url)
    {
        var button = new SimpleButton { Text = text };
        button.Click += (_, _) => MainHost.Current.ShellExecute(url());
        return KeepValue(button);
    }

    private Control KeepValue(Control control)
    {
        // The text passed to Value is held here unchanged and read back, so the attribute keeps
        // its value even though this control cannot edit it.
        var kept = string.Empty;
        _getValue = () => kept;
        _setValue = s => kept = s;
        return control;
    }
}
