/*
 * Hyperlink editors that can fit their width to their text, with bold, coloured and transparent
 * variants. The width is refitted whenever AllowAutoWidth is set, the text changes or the font
 * changes, each time by measuring the current text with the current font.
 */
using DevExpress.XtraEditors;

namespace ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit;

public class MyHyperLinkEdit : HyperLinkEdit
{
    private bool _allowAutoWidth;

    /// <summary>
    /// Makes the link as wide as its text.
    /// </summary>
    public bool AllowAutoWidth
    {
        get => _allowAutoWidth;
        set
        {
            _allowAutoWidth = value;
            // Turning it off keeps whatever width was last fitted.
            fitWidth();
        }
    }

    protected override void OnTextChanged(EventArgs e)
    {
        base.OnTextChanged(e);
        fitWidth();
    }

    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);
        fitWidth();
    }

    private void fitWidth()
    {
        // Six logical units, scaled to device units, are added beyond the measured text width; a
        // null Text is measured as empty.
        if (_allowAutoWidth) Width = TextRenderer.MeasureText(Text ?? string.Empty, Font).Width + LogicalToDeviceUnits(6);
    }
}

public class MyBoldHyperLinkEdit : MyHyperLinkEdit
{
    public MyBoldHyperLinkEdit()
    {
        Properties.Appearance.Font = GarravioSkinHelper.StandardFontBold;
    }
}

public class MyColoredHyperLinkEdit : MyHyperLinkEdit
{
}

/// <summary>
/// A link on a transparent background, for placing over coloured panels.
/// </summary>
public class MyTransparentHyperLinkEdit : LinkLabel
{
    public MyTransparentHyperLinkEdit()
    {
        BackColor = System.Drawing.Color.Transparent;
    }
}
