/*
 * Paints the panel's background as a linear gradient in a chosen direction; each property setter
 * invalidates the panel so the next paint uses the new value, and each paint builds the brush
 * afresh from the current client rectangle.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SybeNix.Main.Helper.ExtendedControl;

/// <summary>A panel whose background runs from one colour to another.</summary>
public class LinearGradientPanel : Panel
{
    private Color _gradientStart = SystemColors.Control;
    private Color _gradientEnd = SystemColors.ControlLightLight;
    private LinearGradientMode _gradientDirection = LinearGradientMode.Vertical;

    public LinearGradientPanel()
    {
        // ResizeRedraw repaints the whole area on resize, so the gradient stretches to fit; the
        // other flags paint it buffered in one pass.
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
    }

    public Color GradientStart { get => _gradientStart; set { _gradientStart = value; Invalidate(); } }
    public Color GradientEnd { get => _gradientEnd; set { _gradientEnd = value; Invalidate(); } }
    public LinearGradientMode GradientDirection { get => _gradientDirection; set { _gradientDirection = value; Invalidate(); } }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
        // No brush can be built from an empty rectangle, so a zero-size panel paints nothing.
        if (ClientSize.Width <= 0 || ClientSize.Height <= 0) return;
        using var brush = new LinearGradientBrush(ClientRectangle, _gradientStart, _gradientEnd, _gradientDirection);
        e.Graphics.FillRectangle(brush, ClientRectangle);
    }
}
