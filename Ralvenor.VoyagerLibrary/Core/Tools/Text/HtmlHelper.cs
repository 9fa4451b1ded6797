namespace Ralvenor.VoyagerLibrary.Core.Tools.Text
{
    public static class HtmlHelper
    {
        /// <summary>
        /// Turns the line breaks of a text into HTML line breaks; encoding is left to the caller.
        /// </summary>
        public static string FormatMultiLine(this string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            return text.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", "<br />");
        }
    }
}
