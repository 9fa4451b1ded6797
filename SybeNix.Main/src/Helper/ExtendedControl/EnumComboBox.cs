using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.Helper;
using SybeNix.RuntimeBase.Code.Collections;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

namespace SybeNix.Main.Helper.ExtendedControl;

/// <summary>
/// Lists an enum's values by description in their declared order (each value once), or only the
/// values given, with an optional first entry standing for null.
/// </summary>
public class EnumComboBox : MyComboBoxEdit
{
    private string? _emptyItemText;

    public DevExpress.Utils.AppearanceObject Appearance => Properties.Appearance;

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Enum? SelectedValue
    {
        get => (SelectedItem as MyTuple<string, Enum>)?.Item2;
        set
        {
            if (value == null)
            {
                SelectedIndex = string.IsNullOrEmpty(_emptyItemText) ? -1 : 0;
                return;
            }
            var items = Properties.Items.OfType<MyTuple<string, Enum>>().ToList();
            SelectedIndex = Properties.Items.IndexOf(items.FirstOrDefault(item => item.Item2 != null && Equals(item.Item2, value)));
        }
    }

    /// <summary>Fills the list with the enum's values; a null type (the designer's call) leaves it empty.</summary>
    public void Initialize(Type? enumType, string? emptyItemText = null, params Enum[] values)
    {
        Properties.Items.Clear();
        Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
        _emptyItemText = emptyItemText;
        if (enumType == null) return;
        if (!enumType.IsEnum) throw new ArgumentException(Resources.SR_EnumComboBox_Initialize_TMustBeAnEnum);

        if (!string.IsNullOrEmpty(emptyItemText)) Properties.Items.Add(new MyTuple<string, Enum>(emptyItemText, null));
        var shown = values is { Length: > 0 } ? values.Distinct() : Enum.GetValues(enumType).Cast<Enum>().Distinct().Where(value => IgnoreInListAttribute.GetAttribute(value) == null);
        foreach (Enum value in shown)
        {
            Properties.Items.Add(new MyTuple<string, Enum>(StringHelper.GetEnumDescription(value, true), value));
        }
    }
}
