/*
 * Carries the details of a clicked link: the text from the underlying LinkClickedEventArgs, a
 * separately supplied link text and URL, and the mouse position.
 */
namespace SybeNix.Main.Helper;

public class LinkClickedExEventArgs : EventArgs
{
    public LinkClickedExEventArgs(LinkClickedEventArgs original, string? linkText, string linkUrl, Point mouseLocation)
    {
        OriginalLinkText = original.LinkText;
        LinkText = linkText;
        LinkUrl = linkUrl;
        MouseLocation = mouseLocation;
    }

    public string? OriginalLinkText { get; }

    public string? LinkText { get; }

    public string LinkUrl { get; }

    public Point MouseLocation { get; }
}
