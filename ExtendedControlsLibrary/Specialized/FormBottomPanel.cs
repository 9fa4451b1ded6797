using DevExpress.XtraEditors;

namespace ExtendedControlsLibrary.Specialized;

/// <summary>
/// The bottom band of a dialog. With the standard button layout its buttons stand in a row at the
/// right, in the order they were added, equally high and at least as wide as a standard button.
/// </summary>
public class FormBottomPanel : XtraUserControl
{
    private const int Spacing = 6;

    public FormBottomPanel()
    {
        Dock = DockStyle.Bottom;
        Padding = new Padding(12);
    }

    public bool UseStandardButtonLayout { get; set; } = true;

    private IEnumerable<Control> buttons => Controls.Cast<Control>().Where(control => control is IButtonControl && control.Visible);

    /// <summary>
    /// Sizes the buttons to their captions again, e.g. after a font or DPI change, and lays them out.
    /// </summary>
    public void NormalizeFooterLayout()
    {
        if (UseStandardButtonLayout)
        {
            var minimum = new Size(LogicalToDeviceUnits(75), LogicalToDeviceUnits(23));
            foreach (var button in buttons)
            {
                var preferred = button.GetPreferredSize(Size.Empty);
                button.Size = new Size(Math.Max(minimum.Width, preferred.Width), Math.Max(minimum.Height, preferred.Height));
            }
        }

        PerformLayout();
    }

    protected override void OnLayout(LayoutEventArgs e)
    {
        base.OnLayout(e);
        if (!UseStandardButtonLayout) return;

        var right = ClientSize.Width - Padding.Right;
        foreach (var button in buttons.Reverse())
        {
            right -= button.Width;
            button.Location = new Point(right, Padding.Top);
            right -= LogicalToDeviceUnits(Spacing);
        }
    }

    public override Size GetPreferredSize(Size proposedSize)
    {
        var row = buttons.ToList();
        if (!UseStandardButtonLayout || row.Count == 0) return base.GetPreferredSize(proposedSize);

        var width = row.Sum(button => button.Width) + LogicalToDeviceUnits(Spacing) * (row.Count - 1);
        return new Size(width + Padding.Horizontal, row.Max(button => button.Height) + Padding.Vertical);
    }
}
