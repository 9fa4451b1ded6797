/*
 * A ButtonEdit whose Bold property switches the font weight, keeping the current font's family and
 * size.
 */
using System.Drawing;
using DevExpress.XtraEditors;

namespace ExtendedControlsLibrary.Skinning.CustomButtonEdit;

public class MyButtonEdit : ButtonEdit
{
    public bool Bold
    {
        get => Font.Bold;
        set => Properties.Appearance.Font = new Font(Font, value ? FontStyle.Bold : FontStyle.Regular);
    }
}
