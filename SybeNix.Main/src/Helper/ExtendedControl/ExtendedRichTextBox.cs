namespace SybeNix.Main.Helper.ExtendedControl;

/// <summary>
/// The rich text box the client's own text controls derive from (the logging view): WinForms' rich text box
/// with links that show a text and carry a target of their own.
/// </summary>
public class ExtendedRichTextBox : RichTextBox
{
    private readonly List<(int Start, int Length, string LinkText)> _links = new();

    /// <summary>
    /// Inserts <paramref name="text"/> at <paramref name="position"/> as an underlined link; a click on it raises
    /// LinkClicked with "text#hyperlink", the link text of a rich edit control's link with a friendly name.
    /// </summary>
    public void InsertLink(string text, string hyperlink, int position)
    {
        Select(position, 0);
        SelectedText = text;
        Select(position, text.Length);
        var font = SelectionFont ?? Font;
        SelectionFont = new Font(font, font.Style | FontStyle.Underline);
        _links.Add((position, text.Length, text + "#" + hyperlink));
        Select(position + text.Length, 0);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        if (e.Button != MouseButtons.Left || SelectionLength > 0) return;

        var index = GetCharIndexFromPosition(e.Location);
        foreach (var link in _links)
        {
            if (index >= link.Start && index < link.Start + link.Length)
            {
                OnLinkClicked(new LinkClickedEventArgs(link.LinkText));
                return;
            }
        }
    }

    protected override void OnTextChanged(EventArgs e)
    {
        // Cleared: the links went with the text.
        if (TextLength == 0) _links.Clear();
        base.OnTextChanged(e);
    }
}
