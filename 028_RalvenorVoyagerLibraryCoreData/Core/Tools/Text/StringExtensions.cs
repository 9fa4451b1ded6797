namespace Ralvenor.VoyagerLibrary.Core.Tools.Text
{
    public static class StringExtensions
    {
        /// <summary>
        /// The number of lines of the text (CR, LF or CRLF end a line); 0 for null or empty text.
        /// </summary>
        public static int GetLineCount(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return 0;
            return text.Replace("\r\n", "\n").Split('\n', '\r').Length;
        }
    }
}
