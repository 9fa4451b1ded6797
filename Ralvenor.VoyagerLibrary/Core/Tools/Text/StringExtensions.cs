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

        /// <summary>
        /// The size in the largest unit below 1024 (Bytes, KB, MB, GB, TB); the caller rounds the number,
        /// given the value, the unit and the decimals it would keep (none for bytes, else one).
        /// </summary>
        public static string FormatFileSize(this long size, System.Func<double, string, int, object> round)
        {
            string[] units = ["Bytes", "KB", "MB", "GB", "TB"];
            double value = size;
            var unit = 0;
            while (System.Math.Abs(value) >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} {1}", round(value, units[unit], unit == 0 ? 0 : 1), units[unit]);
        }
    }
}
