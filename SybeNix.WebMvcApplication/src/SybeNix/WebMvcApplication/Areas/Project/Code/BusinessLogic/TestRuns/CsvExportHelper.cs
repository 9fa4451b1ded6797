/*
 * Writes semicolon-separated CSV text and encodes it for export. AppendRow normalizes and quotes
 * every cell before joining it into one line. ToUtf8WithBom prepends the UTF-8 byte order mark to
 * the encoded text.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

public static class CsvExportHelper
{
    private const string Separator = ";";

    public static void AppendRow(StringBuilder builder, params string[] values)
    {
        builder.AppendLine(string.Join(Separator, values.Select(EscapeCell)));
    }

    public static string EscapeCell(string? value)
    {
        // Every cell is quoted, even an empty one, which becomes two quote characters. Inner
        // quotes are doubled, so say "x" becomes "say ""x""". Line breaks were already collapsed,
        // so a cell never spans lines.
        return "\"" + NormalizeCell(value).Replace("\"", "\"\"") + "\"";
    }

    public static byte[] ToUtf8WithBom(string value)
    {
        var bom = Encoding.UTF8.GetPreamble();
        var bytes = Encoding.UTF8.GetBytes(value);
        // The UTF-8 preamble is three bytes, so the result is three bytes longer than the encoded
        // text.
        var result = new byte[bom.Length + bytes.Length];
        Buffer.BlockCopy(bom, 0, result, 0, bom.Length);
        Buffer.BlockCopy(bytes, 0, result, bom.Length, bytes.Length);

        return result;
    }

    public static string NormalizeCell(string? value)
    {
        // Null, empty and whitespace-only values all give an empty cell.
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        // HTML entities are decoded and non-breaking spaces turned into normal spaces before
        // collapsing, e.g. "a&nbsp;&nbsp;\n b" becomes "a b".
        var decoded = WebUtility.HtmlDecode(value).Replace('\u00A0', ' ');
        return Regex.Replace(decoded, @"\s+", " ").Trim();
    }
}
