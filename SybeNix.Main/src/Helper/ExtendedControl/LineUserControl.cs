using System.Drawing;
using DevExpress.XtraEditors;

namespace SybeNix.Main.Helper.ExtendedControl;

/// <summary>A horizontal separator line across the control's width, in the border colour, centred vertically.</summary>
public class LineUserControl : XtraUserControl
{
    public LineUserControl()
    {
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        TabStop = false;
        Height = 8;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        var y = ClientSize.Height / 2;
        e.Graphics.DrawLine(SystemPens.ControlDark, 0, y, ClientSize.Width, y);
    }
}
