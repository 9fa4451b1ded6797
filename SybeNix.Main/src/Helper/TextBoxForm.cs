using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Helper.Base;

namespace SybeNix.Main.Helper;

/// <summary>
/// Shows a longer text (error details, a trace, a change log) read-only in a scrolling box, to read,
/// select and copy; the caption names what it is. Traces read best in a fixed-width font, the default.
/// </summary>
public class TextBoxForm : ExtendedFormBase
{
    private readonly TextBox _textBox = new()
    {
        Dock = DockStyle.Fill,
        Multiline = true,
        ReadOnly = true,
        ScrollBars = ScrollBars.Both,
        WordWrap = false,
        BackColor = SystemColors.Window,
    };

    private readonly Panel _content = new() { Dock = DockStyle.Fill };

    private readonly FormBottomPanel _bottom = new();

    public TextBoxForm()
    {
        var closeButton = new Button { Text = Properties.Resources.SR_Close, DialogResult = DialogResult.OK };
        _bottom.Controls.Add(closeButton);
        _content.Controls.Add(_textBox);
        Controls.Add(_content);
        Controls.Add(_bottom);
        AcceptButton = closeButton;
        CancelButton = closeButton;
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        MinimizeBox = false;
        _bottom.Height = _bottom.GetPreferredSize(Size.Empty).Height;
        _bottom.NormalizeFooterLayout();
    }

    /// <summary>Whether the text is shown in a fixed-width font (true by default).</summary>
    public bool UseNonProportionalFont { get; set; } = true;

    /// <summary>The logical size of the text area the window opens with.</summary>
    public Size PreferredClientSize { get; set; } = new(700, 450);

    /// <summary>The space around the text box.</summary>
    public Padding ContentPadding { get => _content.Padding; set => _content.Padding = value; }

    /// <summary>Sets the text and the caption; <paramref name="showInTaskbar"/> lets the window stand in the taskbar on its own.</summary>
    public void Initialize(bool showInTaskbar, string text, string caption)
    {
        ShowInTaskbar = showInTaskbar;
        Text = caption ?? string.Empty;
        // Lines may come with \n only; the text box breaks only at \r\n.
        _textBox.Text = (text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        _textBox.Select(0, 0);
    }

    protected override void OnLoad(EventArgs e)
    {
        if (UseNonProportionalFont) _textBox.Font = new Font(FontFamily.GenericMonospace, Font.SizeInPoints);
        ClientSize = new Size(LogicalToDeviceUnits(PreferredClientSize.Width), LogicalToDeviceUnits(PreferredClientSize.Height) + _bottom.Height);
        base.OnLoad(e);
    }
}
