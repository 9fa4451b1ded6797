/*
 * Label controls with an optional explicit image, plus bold and large-bold variants whose fonts
 * come from GarravioSkinHelper.
 */
using System.Drawing;
using DevExpress.XtraEditors;

namespace ExtendedControlsLibrary.Skinning.CustomLabelEdit;

public class MyLabelControl : LabelControl
{
    private Image _explicitCustomImage;

    /// <summary>
    /// An image shown in place of the appearance image; null keeps the appearance image.
    /// </summary>
    public Image ExplicitCustomImage
    {
        get => _explicitCustomImage;
        set
        {
            _explicitCustomImage = value;
            // Setting null only clears the field; an image already put into Appearance stays
            // shown.
            if (value != null) Appearance.Image = value;
        }
    }
}

public class MyLabelBoldControl : MyLabelControl
{
    public MyLabelBoldControl()
    {
        Appearance.Font = GarravioSkinHelper.StandardFontBold;
    }
}

/// <summary>
/// Unlike the bold variants, it sets no font of its own.
/// </summary>
public class MyLargeLabelControl : MyLabelControl
{
}

public class MyLargeLabelBoldControl : MyLabelControl
{
    public MyLargeLabelBoldControl()
    {
        Appearance.Font = GarravioSkinHelper.LargeFontBold;
    }
}
