using DevExpress.XtraEditors;

namespace ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;

public class MyComboBoxEdit : ComboBoxEdit
{
    /// <summary>
    /// The grey hint shown while the box is empty.
    /// </summary>
    public string CueText
    {
        get => Properties.NullValuePrompt ?? string.Empty;
        set => Properties.NullValuePrompt = value;
    }

    public bool ReadOnly
    {
        get => Properties.ReadOnly;
        set => Properties.ReadOnly = value;
    }
}

/// <summary>
/// A drop-down of check boxes, e.g. for the members of a flags enumeration.
/// </summary>
public class MyCheckedComboBoxEdit : CheckedComboBoxEdit
{
}
