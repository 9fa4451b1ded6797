/*
 * General string helpers: validation, lazy splitting and joining, file-size formatting, indenting,
 * regex option parsing and escaping, enum text from attributes, truncation, base64 character
 * mapping, and plain-text-to-HTML conversion. Three ConcurrentDictionary caches hold state shared
 * across calls: one keyed by regex flag strings and two keyed by enum values. Each cache is filled
 * the first time a result is computed and read on later calls. The FormatFileSize overloads all
 * funnel into the ulong version, which rounds through checkround.
 * MakeMultiLineHtmlIfNotAlreadyHtml chains the HTML test, then the Markdown test, and then either
 * the Markdown formatter or MakeMultiLineHtml.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using QuickUploader.RuntimeBase.Properties;

namespace QuickUploader.RuntimeBase.Sys;

internal static partial class StringHelper
{
    public const string Ellipsis = "…";

    public static bool IsBase64String(string base64)
    {
        if (string.IsNullOrEmpty(base64))
        {
            return false;
        }

        // Decoded data is always shorter than its base64 text, so a buffer of base64.Length bytes
        // is big enough. Malformed input makes TryFromBase64String return false rather than throw.
        return Convert.TryFromBase64String(base64, new Span<byte>(new byte[base64.Length]), out _);
    }

    /// <summary>
    /// The text is trimmed first, so surrounding spaces are accepted. The first character must be a
    /// letter or underscore, and each later one a letter, digit or underscore. For example, "_a1"
    /// is true while "1a" and "a-b" are false. char.IsLetter also accepts non-ASCII letters.
    /// </summary>
    public static bool IsIdentifier(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return false;
        }

        text = text.Trim();

        if (!char.IsLetter(text[0]) && (text[0] != '_'))
        {
            return false;
        }

        for (int i = 1; i < text.Length; i++)
        {
            if (!char.IsLetterOrDigit(text[i]) && (text[i] != '_'))
            {
                return false;
            }
        }

        return true;
    }

    public static string JoinString(this IEnumerable<string> ss, string sep)
    {
        // A null sequence yields null instead of the exception that string.Join would throw.
        return ss is null ? null : string.Join(sep, ss);
    }

    public static string JoinString(this IEnumerable<string> ss, char sep)
    {
        return ss is null ? null : string.Join(sep, ss);
    }

    /// <summary>
    /// Null and "" come back unchanged, whitespace-only input becomes empty, and otherwise every
    /// whitespace run is removed, so "a b\tc" becomes "abc".
    /// </summary>
    public static string RemoveAllWhitespace(this string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return s;
        }

        if (string.IsNullOrWhiteSpace(s))
        {
            return string.Empty;
        }

        return WhiteSpaceRegex().Replace(s, string.Empty);
    }

    /// <summary>
    /// The source generator builds this regex at compile time; it matches one or more whitespace
    /// characters.
    /// </summary>
    [GeneratedRegex(@"\s+")]
    private static partial Regex WhiteSpaceRegex();

    //
    // ===== lazy loop =====
    //

    public static string SplitJoinLazy(string s) => JoinLazy(SplitLazy(s));

    /// <summary>
    /// Null counts as empty. Parts are split on line breaks, spaces, tabs, commas and semicolons,
    /// and empty ones are dropped, so "a, b;;c\n" gives ["a","b","c"].
    /// </summary>
    public static string[] SplitLazy(this string s)
        => (s ?? string.Empty)
           .Trim()
           .Split(['\r', '\n', ' ', '\t', ',', ';'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    /// <summary>
    /// A null or empty array gives "". SplitJoinLazy uses the default CRLF separator, so "a,b c"
    /// becomes "a\r\nb\r\nc".
    /// </summary>
    public static string JoinLazy(string[] ss, string sep = "\r\n")
        => ss != null && ss.Length > 0
           ? string.Join(sep, ss).Trim()
           : string.Empty;

    /// <summary>
    /// These overloads only cast to ulong, so a double size loses its fraction before the unit is
    /// chosen.
    /// </summary>
    public static string FormatFileSize(int fileSize, Func<double, RoundType, int, object> round = null)
        => FormatFileSize((ulong)fileSize, round);

    public static string FormatFileSize(double fileSize, Func<double, RoundType, int, object> round = null)
        => FormatFileSize((ulong)fileSize, round);

    public static string FormatFileSize(long fileSize, Func<double, RoundType, int, object> round = null)
        => FormatFileSize((ulong)fileSize, round);

    /// <summary>
    /// Sizes below 1024 show as bytes. Sizes below 100 KB and those up to 1 MB both show as KB with
    /// 0 decimals. Then come MB with 1 decimal, GB with 1 decimal, and TB with 2 decimals. Number
    /// format follows the current thread culture. For example, 1536 bytes gives 1.5 KB, which is
    /// truncated to "1" plus the KB resource text, and 5,242,880 bytes gives "5" plus the MB text.
    /// </summary>
    public static string FormatFileSize(ulong fileSize, Func<double, RoundType, int, object> round = null)
        => fileSize < 1024 * 1024 * 1024L
           ? fileSize < 1024 * 100L
             ? fileSize < 1024L
               ? string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, "{0} {1}", checkround(round, 0, RoundType.B, fileSize), Resources.Str_FormatFileSize_Bytes)
               : string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, "{0} {1}", checkround(round, 0, RoundType.KB, fileSize / 1024.0), Resources.Str_FormatFileSize_KB)
             : fileSize < 1024 * 1024L
               ? string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, "{0} {1}", checkround(round, 0, RoundType.KB, fileSize / 1024.0), Resources.Str_FormatFileSize_KB)
               : string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, "{0} {1}", checkround(round, 1, RoundType.MB, fileSize / 1024.0 / 1024.0), Resources.Str_FormatFileSize_MB)
           : fileSize < 1024 * 1024 * 1024 * 1024L
             ? string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, "{0} {1}", checkround(round, 1, RoundType.GB, fileSize / 1024.0 / 1024.0 / 1024.0), Resources.Str_FormatFileSize_GB)
             : string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, "{0} {1}", checkround(round, 2, RoundType.TB, fileSize / 1024.0 / 1024.0 / 1024.0 / 1024.0), Resources.Str_FormatFileSize_TB);

    /// <summary>
    /// A supplied callback receives the scaled size, the unit and the default decimals, and its
    /// result is printed as is. Without one, sizes with decimals go through Math.Round, and
    /// zero-decimal sizes are truncated by the ulong cast, so 1023.9 KB prints as 1023.
    /// </summary>
    private static object checkround(Func<double, RoundType, int, object> round, int decimals, RoundType roundType, double size)
        => round != null ? round.Invoke(size, roundType, decimals) : (decimals > 0 ? (object)Math.Round(size, decimals) : (ulong)(size));

    public static string IndentText(string textToIndent)
        => IndentText(textToIndent, "    ");

    public static string IndentText(string textToIndent, int indentBlankCount)
    {
        StringBuilder sb = new();
        // A negative count is clamped to zero, which yields an empty prefix.
        _ = sb.Append(' ', Math.Max(indentBlankCount, 0));

        return IndentText(textToIndent, sb.ToString());
    }

    /// <summary>
    /// Null stays null. CRLF pairs are collapsed before lone CRs are converted, so each break is
    /// counted once. Output lines are joined with Environment.NewLine, so "a\r\nb" with prefix "  "
    /// becomes "  a", a newline, then "  b". Text without a break, including "", just gets the
    /// prefix.
    /// </summary>
    public static string IndentText(string textToIndent, string linePrefix)
    {
        if (textToIndent == null)
        {
            return null;
        }

        // replace all newlines with a single one
        //
        textToIndent = textToIndent.Replace("\r\n", "\n");

        // normalize all newlines
        //
        textToIndent = textToIndent.Replace('\r', '\n');

        if (textToIndent.IndexOf('\n') < 0)
        {
            return linePrefix + textToIndent;
        }
        else
        {
            string[] lines = textToIndent.Split('\n');
            StringBuilder sb = new();
            bool first = true;

            foreach (string line in lines)
            {
                // The separator goes before every line after the first, so there is no trailing
                // break; the first line is tracked by a flag, so a leading empty line keeps the
                // count of lines even with an empty prefix.
                if (!first)
                {
                    _ = sb.Append(Environment.NewLine);
                }

                first = false;

                _ = sb.Append(linePrefix);
                _ = sb.Append(line);
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// Keys are the exact flag strings passed in, so "im" and "mi" are cached separately.
    /// </summary>
    private static readonly ConcurrentDictionary<string, RegexOptions> RecentRegexOptions = new();

    /// <summary>
    /// Only lowercase i, x, m and s are recognised, in any order, and other characters are ignored.
    /// For example, "im" gives IgnoreCase | Multiline while "I" gives None. Concurrent first calls
    /// may each compute the value, but they store the same result.
    /// </summary>
    public static RegexOptions ConvertRXOptionsFromString(string flags)
    {
        if (string.IsNullOrEmpty(flags))
        {
            return RegexOptions.None;
        }

        if (!RecentRegexOptions.TryGetValue(flags, out RegexOptions options))
        {
            options = RegexOptions.None;

            if (flags.Contains("i"))
            {
                options |= RegexOptions.IgnoreCase;
            }

            if (flags.Contains("x"))
            {
                options |= RegexOptions.IgnorePatternWhitespace;
            }

            if (flags.Contains("m"))
            {
                options |= RegexOptions.Multiline;
            }

            if (flags.Contains("s"))
            {
                options |= RegexOptions.Singleline;
            }

            RecentRegexOptions[flags] = options;
        }

        return options;
    }

    /// <summary>
    /// Enum equality includes the enum type, so equal numbers from different enums get separate
    /// entries.
    /// </summary>
    private static readonly ConcurrentDictionary<Enum, string> RecentEnumDescriptions = new();

    private static readonly ConcurrentDictionary<Enum, string> RecentEnumDisplayNames = new();

    /// <summary>
    /// For a [Flags] type, every defined member whose bits are all set in value is collected, and
    /// their Description texts are joined with ", ". Members without a Description are skipped. For
    /// example, with Read=1 "Read access" and Write=2 "Write access", the value 3 gives "Read
    /// access, Write access". A defined ReadWrite=3 would add its own text too. Passing
    /// allowCaching false only skips the lookup, and the result is still stored.
    /// </summary>
    public static string GetEnumDescription(Enum value, bool allowCaching = true)
    {
        if (allowCaching && RecentEnumDescriptions.TryGetValue(value, out string str))
        {
            return str;
        }

        if (hasFlagsAttribute(value))
        {
            Type enumType = value.GetType();
            Array allValues = Enum.GetValues(enumType);
            List<Enum> flags = [];

            foreach (object val in allValues)
            {
                // HasFlag with a zero member is true for every value, so a zero member is only
                // listed when value itself is zero.
                if ((int)val == 0)
                {
                    if (value.Equals(val))
                    {
                        flags.Add((Enum)val);
                    }
                }
                else if (value.HasFlag((Enum)val))
                {
                    flags.Add((Enum)val);
                }
            }

            List<string> descriptions = [];
            foreach (Enum flag in flags)
            {
                string name = Enum.GetName(enumType, flag);
                if (name != null)
                {
                    FieldInfo field = enumType.GetField(name);
                    if (field != null)
                    {
                        if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attr)
                        {
                            descriptions.Add(attr.Description);
                        }
                    }
                }
            }

            str = string.Join(", ", descriptions.ToArray().AsSpan());
        }
        else
        {
            // An undefined value's ToString is its number, so no field matches, and that number is
            // returned without being cached.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString())?.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes == null)
            {
                return value.ToString();
            }

            // A DescriptionAttribute with an empty text falls back to the member name.
            str = attributes.Length > 0 ? attributes[0].Description : value.ToString();

            if (string.IsNullOrEmpty(str))
            {
                str = value.ToString();
            }
        }

        RecentEnumDescriptions[value] = str;
        return str;
    }

    /// <summary>
    /// A negative start is clamped to 0. Null, "" or a non-positive length returns s unchanged, and
    /// a start past the end gives "". For "abcdef", start 0 and length 3 with "…" give "abc…",
    /// while length 10 gives "abcdef" with no ellipsis, because only the remainder is returned.
    /// </summary>
    public static string SubstringIntelligent(this string s, int startIndex, int length, string endEllipsis = null)
    {
        if (startIndex < 0)
        {
            startIndex = 0;
        }

        if (string.IsNullOrEmpty(s) || (length <= 0))
        {
            return s;
        }

        if (s.Length < startIndex)
        {
            return string.Empty;
        }

        if ((startIndex + length) <= s.Length)
        {
            return s.Substring(startIndex, length) + (endEllipsis ?? string.Empty);
        }

        return s.Substring(startIndex);
    }

    public static string SubstringIntelligent(this string s, int length, string endEllipsis = null)
        => SubstringIntelligent(s, 0, length, endEllipsis);

    //
    // ===== EscapeRX(Replacement|Pattern) =====
    //

    public static string EscapeRXReplacement(string text, params char[] ignoreChars)
    {
        // see https://msdn.microsoft.com/en-us/library/system.text.regularexpressions.regex.replace.aspx
        // NOTE: ignores @bsl meta character because it's being used in var replacement (4.21)

        // '$': converted to: "$$"
        if (!string.IsNullOrEmpty(text) && !new List<char>(ignoreChars).Contains('$'))
        {
            // In a replacement string "$$" stands for a literal dollar, so "$1" becomes "$$1" and
            // is no longer read as a group reference.
            text = text.Replace("$", "$$");
        }

        return text;
    }

    /// <summary>
    /// With no ignore list, the call defers entirely to Regex.Escape. Otherwise each listed
    /// metacharacter is escaped one by one, and the ignored ones stay active, so "a.*" with '*'
    /// ignored becomes "a\.*". Characters outside this set, such as '#' and whitespace, are left
    /// alone on this path.
    /// </summary>
    public static string EscapeRXPattern(string text, params char[] ignoreChars)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        if (ignoreChars.Length == 0)
        {
            return Regex.Escape(text);
        }

        List<char> ignoreList = [.. ignoreChars];

        // see https://msdn.microsoft.com/en-us/library/system.text.regularexpressions.regex.escape.aspx

        // '\' is the escape character itself: replace to "\\"
        if (!ignoreList.Contains('\\'))
        {
            // Backslashes must be doubled first; if this ran later, the backslashes added for the
            // other characters would be doubled too.
            text = text.Replace("\\", "\\\\");
        }

        // '+' may appear one or more times: replace to: "\+"
        if (!ignoreList.Contains('+'))
        {
            text = text.Replace("+", "\\+");
        }

        // '?' may appear zero or one time: replace to: "\?"
        if (!ignoreList.Contains('?'))
        {
            text = text.Replace("?", "\\?");
        }

        // '.' is any character except newline: replace to: "\."
        if (!ignoreList.Contains('.'))
        {
            text = text.Replace(".", "\\.");
        }

        // '*' may appear zero or multiple times: replace to: "\*"
        if (!ignoreList.Contains('*'))
        {
            text = text.Replace("*", "\\*");
        }

        // '^': replace, because I guess we want the full given string to match at the start
        if (!ignoreList.Contains('^'))
        {
            text = text.Replace("^", "\\^");
        }

        // '$': replace, because I guess we want the full given string to match at the end
        if (!ignoreList.Contains('$'))
        {
            text = text.Replace("$", "\\$");
        }

        // '(': replace to: "\("
        if (!ignoreList.Contains('('))
        {
            text = text.Replace("(", "\\(");
        }

        // ')': replace to: "\)"
        if (!ignoreList.Contains(')'))
        {
            text = text.Replace(")", "\\)");
        }

        // '[': replace to: "\["
        if (!ignoreList.Contains('['))
        {
            text = text.Replace("[", "\\[");
        }

        // ']': replace to: "\]"
        if (!ignoreList.Contains(']'))
        {
            text = text.Replace("]", "\\]");
        }

        // '{': replace to: "\{"
        if (!ignoreList.Contains('{'))
        {
            text = text.Replace("{", "\\{");
        }

        // '}': replace to: "\}"
        if (!ignoreList.Contains('}'))
        {
            text = text.Replace("}", "\\}");
        }

        // '|': replace to: "\|"
        if (!ignoreList.Contains('|'))
        {
            text = text.Replace("|", "\\|");
        }

        return text;
    }

    //
    // ===== remove file name's GUID part =====
    //

    public static string TrimGuidFromFileName(this string @this)
    {
        // Directory parts are dropped, so only the file name and extension come back. A trailing
        // part of exactly 32 characters after the last '_' or '-' is cut, checking length only and
        // not content. For example, "report_0123456789abcdef0123456789abcdef.pdf" becomes
        // "report.pdf".
        string gnwe = Path.GetFileNameWithoutExtension(@this);
        string ext = Path.GetExtension(@this);

        int i = gnwe.LastIndexOf('_');
        int j = gnwe.LastIndexOf('-');

        // GUID length minus 1 for '_' = 32
        if ((i > -1) && ((gnwe.Length - (i + 1)) == 32))
        {
            gnwe = gnwe.Substring(0, i);
        }

        // GUID length minus 1 for '-' = 32
        if ((j > -1) && ((gnwe.Length - (j + 1)) == 32))
        {
            // j was taken from the untrimmed name; if the first cut removed it, the difference
            // goes negative and nothing is cut here.
            gnwe = gnwe.Substring(0, j);
        }

        return gnwe + ext;
    }

    //
    // ===== enum =====
    //

    public static string GetEnumDisplayName(Enum value, bool allowCaching = true)
    {
        // This follows GetEnumDescription step for step but reads DisplayAttribute.GetName, and a
        // null value gives "" here.
        if (value == null)
        {
            return string.Empty;
        }

        if (allowCaching && RecentEnumDisplayNames.TryGetValue(value, out string str))
        {
            return str;
        }

        if (hasFlagsAttribute(value))
        {
            Type enumType = value.GetType();
            Array allValues = Enum.GetValues(enumType);
            List<Enum> flags = [];

            foreach (object val in allValues)
            {
                if ((int)val == 0)
                {
                    if (value.Equals(val))
                    {
                        flags.Add((Enum)val);
                    }
                }
                else if (value.HasFlag((Enum)val))
                {
                    flags.Add((Enum)val);
                }
            }

            List<string> descriptions = [];
            foreach (Enum flag in flags)
            {
                string name = Enum.GetName(enumType, flag);
                if (name != null)
                {
                    FieldInfo field = enumType.GetField(name);
                    if (field != null)
                    {
                        if (Attribute.GetCustomAttribute(field, typeof(DisplayAttribute)) is DisplayAttribute attr)
                        {
                            // GetName can return null when Name is unset; string.Join then renders
                            // that entry as empty.
                            descriptions.Add(attr.GetName());
                        }
                    }
                }
            }

            str = string.Join(", ", descriptions.ToArray().AsSpan());
        }
        else
        {
            DisplayAttribute[] attributes = (DisplayAttribute[])value.GetType().GetField(value.ToString())?.GetCustomAttributes(typeof(DisplayAttribute), false);
            if (attributes == null)
            {
                return value.ToString();
            }

            str = attributes.Length > 0 ? attributes[0].GetName() : value.ToString();

            if (string.IsNullOrEmpty(str))
            {
                str = value.ToString();
            }
        }

        RecentEnumDisplayNames[value] = str;
        return str;
    }

    /// <summary>
    /// This looks only at the enum type itself, without inherited attributes.
    /// </summary>
    private static bool hasFlagsAttribute(Enum value)
        => value.GetType().GetCustomAttributes(typeof(FlagsAttribute), false).Length != 0;

    //
    // ===== split =====
    //

    public static int CountOccurences(this string source, string find)
        => (source.Length - source.Replace(find, string.Empty).Length) / find.Length;

    /// <summary>
    /// Null or blank input gives an empty array. Parts are trimmed and blank ones dropped, so " a ,
    /// ,b " split at "," gives ["a","b"].
    /// </summary>
    public static string[] SplitIntelligent(this string s, params string[] splitAt)
        => string.IsNullOrWhiteSpace(s)
            ? []
            : [.. s.Split(splitAt, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).Where(u => u.Length > 0)];

    public static string[] SplitIntelligent(this string s, params char[] splitAt)
        => string.IsNullOrWhiteSpace(s)
            ? []
            : [.. s.Split(splitAt, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).Where(u => u.Length > 0)];

    /// <summary>
    /// Whatever options are passed, trimming and the blank filter still run, so whitespace-only
    /// parts never survive.
    /// </summary>
    public static string[] SplitIntelligent(this string s, char[] splitAt, StringSplitOptions splitOptions)
        => string.IsNullOrWhiteSpace(s)
            ? []
            : [.. s.Split(splitAt, splitOptions).Select(t => t.Trim()).Where(u => u.Length > 0)];

    /// <summary>
    /// Escaping first makes every other character literal, and then the escaped '*' and '?' become
    /// ".*" and ".", anchored at both ends: "*.txt" gives "^.*\.txt$". Null matches only the empty
    /// string.
    /// </summary>
    public static string ConvertWildcardToRegex(string pattern)
        => "^" + Regex.Escape(pattern ?? string.Empty)
                      .Replace("\\*", ".*")
                      .Replace("\\?", ".")
        + "$";

    /// <summary>
    /// Creates a valid file system folder name from an (internal) part identifier.
    /// Invalid characters are replaced with '-' to ensure consistent folder naming.
    /// </summary>
    public static string MakeValidFolderName(string identifier)
    {
        if (string.IsNullOrWhiteSpace(identifier))
        {
            return null;
        }

        // Lowercasing with the invariant culture makes folder names identical across cultures. The
        // invalid set comes from the current platform, so on Windows "My:Part" becomes "my-part".
        identifier = identifier.Trim().ToLowerInvariant();

        StringBuilder sb = new();
        char[] invalid = Path.GetInvalidFileNameChars();

        foreach (char c in identifier)
        {
            _ = sb.Append(invalid.Contains(c) ? '-' : c);
        }

        return sb.ToString();
    }

    /// <summary>
    /// '+', '/' and '=' map to '-', '~' and '_'. Base64 never contains those three, so
    /// HtmlDecodeBase64String restores the text exactly: "a+b/c==" becomes "a-b~c__" and back.
    /// </summary>
    public static string HtmlEncodeBase64String(this string @this)
    {
        if (string.IsNullOrEmpty(@this))
        {
            return @this;
        }

        // '[+]': Plus: replace
        @this = @this.Replace("+", "-");

        // '/': Slash: replace
        // https://stackoverflow.com/a/19059405
        @this = @this.Replace("/", "~");

        // '=': Equals: replace
        // https://stackoverflow.com/a/19834726
        @this = @this.Replace("=", "_");

        return @this;
    }

    public static string HtmlDecodeBase64String(this string @this)
    {
        if (string.IsNullOrEmpty(@this))
        {
            return @this;
        }

        @this = @this.Replace("-", "+");
        @this = @this.Replace("~", "/");
        @this = @this.Replace("_", "=");

        return @this;
    }

    public static string AppendWhitespaceToLineEndings(string text, int spaceCount = 6)
    {
        // Counts outside 1 to 32 throw before any work is done, even for empty text.
        if (spaceCount < 1 || spaceCount > 32)
        {
            throw new ArgumentOutOfRangeException(nameof(spaceCount));
        }

        if (string.IsNullOrWhiteSpace(text))
        {
            return string.Empty;
        }

        text = text.Trim();
        string whitespaceSuffix = new(' ', spaceCount);
        // Only Environment.NewLine splits lines, so on Windows a bare "\n" does not start a new
        // line here. The final Trim removes the suffix again from the last line.
        string[] lines = text.Split([Environment.NewLine], StringSplitOptions.None);

        for (int i = 0; i < lines.Length; i++)
        {
            lines[i] = lines[i] + whitespaceSuffix;
        }

        return string.Join(Environment.NewLine, lines).Trim();
    }

    public static string MakeMultiLineHtmlIfNotAlreadyHtml(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return string.Empty;
        }

        // Preserve intentionally authored markup; convert plain text to markup otherwise.
        if (ContainsHtmlTags(text))
        {
            return text;
        }

        if (ContainsMarkdownElements(text))
        {
            string formattedText = MarkdownHelper.FormatMarkdown(text);
            // A null result from the formatter becomes "".
            return formattedText ?? string.Empty;
        }

        return MakeMultiLineHtml(text);
    }

    /// <summary>
    /// Multiline lets '^' match at each line start, so a heading, list item or quote on any line
    /// counts. The patterns are loose: any pair of '*' or '_' counts as emphasis, so "a_b_c"
    /// matches.
    /// </summary>
    public static bool ContainsMarkdownElements(string remarks)
    {
        if (string.IsNullOrWhiteSpace(remarks))
        {
            return false;
        }

        string[] markdownPatterns =
        [
            @"^\s{0,3}#{1,6}\s+",
            @"(\*\*|__)(.*?)\1",
            @"(\*|_)(.*?)\1",
            @"`{1,3}[^`]+`{1,3}",
            @"^\s*([-+*]|\d+\.)\s+",
            @"\[[^\]]+\]\([^)]+\)",
            @"!\[[^\]]*\]\([^)]+\)",
            @"^\s*>",
        ];

        return markdownPatterns.Any(pattern =>
            Regex.IsMatch(remarks, pattern, RegexOptions.Multiline));
    }

    public static bool ContainsHtmlTags(string remarks)
    {
        if (string.IsNullOrWhiteSpace(remarks))
        {
            return false;
        }

        // Any '<' followed by at least one non-'>' character and a '>' counts, so "a < b > c"
        // matches as well.
        return Regex.IsMatch(remarks, @"<[^>]+>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    }

    private static string MakeMultiLineHtml(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return string.Empty;
        }

        // Trimming first avoids leading or trailing "<br />" tags. Breaks are normalised to "\n"
        // so CRLF yields one "<br />" and not two.
        text = text.Trim();
        text = text.Replace("\r\n", "\n");
        text = text.Replace("\r", "\n");
        text = text.Replace("\n", "<br />" + Environment.NewLine);

        return text;
    }

    /// <summary>
    /// Each value equals the power of 1024 its unit stands for, and the value is passed to the
    /// rounding callback.
    /// </summary>
    public enum RoundType
    {
        B = 0,
        KB = 1,
        MB = 2,
        GB = 3,
        TB = 4,
    }
}
