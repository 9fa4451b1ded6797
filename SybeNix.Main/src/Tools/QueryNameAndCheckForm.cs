/*
 * A small modal dialog asks for a name and one yes/no choice. The caller sets the label texts and
 * initial values through the properties, shows the dialog, and then reads TextValue and
 * CheckValue. OK stays disabled until the trimmed name is non-empty, and this is checked again on
 * every text change.
 */
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Properties;

namespace SybeNix.Main.Tools;

/// <summary>
/// Asks for a name and one yes/no choice, as <see cref="QueryNameForm"/> asks for a name alone (the simple dialog for
/// a new test plan: its title, and whether to add the test case variant values).
/// </summary>
public class QueryNameAndCheckForm : ExtendedFormBase
{
    private readonly Label _textLabel = new() { AutoSize = true, Dock = DockStyle.Top };
    private readonly TextBox _text = new() { Dock = DockStyle.Top };
    /// <summary>
    /// The top padding of 8 separates the check box from the text box above it.
    /// </summary>
    private readonly CheckBox _check = new() { AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(0, 8, 0, 0) };
    private readonly Button _buttonOK = new() { Text = Resources.OK, DialogResult = DialogResult.OK };
    private readonly FormBottomPanel _bottom = new();

    public QueryNameAndCheckForm()
    {
        var panel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(12) };
        // Dock Top stacks the most recently added control at the very top, so adding in reverse
        // order gives label, then text box, then check box from top to bottom.
        panel.Controls.Add(_check);
        panel.Controls.Add(_text);
        panel.Controls.Add(_textLabel);
        var cancelButton = new Button { Text = Resources.SR_Cancel, DialogResult = DialogResult.Cancel };
        _bottom.Controls.Add(_buttonOK);
        _bottom.Controls.Add(cancelButton);
        Controls.Add(panel);
        Controls.Add(_bottom);
        AcceptButton = _buttonOK;
        CancelButton = cancelButton;
        StartPosition = FormStartPosition.CenterParent;
        ShowInTaskbar = false;
        MinimizeBox = false;
        MaximizeBox = false;
        _bottom.Height = _bottom.GetPreferredSize(Size.Empty).Height;
        _bottom.NormalizeFooterLayout();
        // This also fires when a caller assigns TextValue, so a preset name enables OK without any
        // typing.
        _text.TextChanged += (_, _) => UpdateUI();
    }

    /// <summary>The name, trimmed.</summary>
    public string TextValue { get => _text.Text.Trim(); set => _text.Text = value; }

    public string TextLabel { get => _textLabel.Text; set => _textLabel.Text = value; }

    public bool CheckValue { get => _check.Checked; set => _check.Checked = value; }

    public string CheckLabel { get => _check.Text; set => _check.Text = value; }

    public override void UpdateUI()
    {
        base.UpdateUI();
        // The trim makes a name of only spaces count as empty, so "   " keeps OK disabled.
        _buttonOK.Enabled = TextValue.Length > 0;
    }

    protected override void OnLoad(EventArgs e)
    {
        // Only the logical sizes are scaled; the bottom panel's height is already in device
        // pixels. At 150%, 380 becomes 570.
        ClientSize = new Size(LogicalToDeviceUnits(380), LogicalToDeviceUnits(110) + _bottom.Height);
        base.OnLoad(e);
    }
}
