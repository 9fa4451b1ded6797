using System.Windows.Forms;

namespace ExtendedControlsLibrary.Specialized.MessageBox;

/// <summary>
/// What a message box shows. With a close count-down the box closes itself when it runs out, answering
/// with its default button.
/// </summary>
public class MyMessageBoxInformation
{
    public static readonly TimeSpan DefaultCloseCountDown = TimeSpan.FromSeconds(10);
    public static readonly TimeSpan DefaultCloseCountDownShort = TimeSpan.FromSeconds(5);

    public IWin32Window Owner { get; set; }
    public string Text { get; set; }
    public string Caption { get; set; }
    public MessageBoxButtons Buttons { get; set; }
    public MessageBoxIcon Icon { get; set; }
    public MessageBoxDefaultButton DefaultButton { get; set; }
    public TimeSpan? CloseCountDown { get; set; }

    /// <summary>
    /// Shows the remaining seconds on the default button.
    /// </summary>
    public bool VisualCloseCountDown { get; set; }

    internal Dictionary<DialogResult, string> ButtonTexts { get; } = new();

    /// <summary>
    /// Gives the button that answers with the result another caption.
    /// </summary>
    public MyMessageBoxInformation SetButtonText(DialogResult result, string text)
    {
        ButtonTexts[result] = text;
        return this;
    }
}
