// net48 compat of BugTrackerApi: the [GeneratedRegex] implementations. net48's RegexOptions has no
// NonBacktracking, so inside each class a nested RegexOptions holds the real enum's values for the attribute
// lines; the regexes here run without it (a backtracking engine, same matches).
#if NETFRAMEWORK
using System.Text.RegularExpressions;

namespace BugTrackerApi.Internals
{
    internal static partial class IssueMarkdown
    {
        private static class RegexOptions
        {
            public const System.Text.RegularExpressions.RegexOptions IgnoreCase = System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            public const System.Text.RegularExpressions.RegexOptions Singleline = System.Text.RegularExpressions.RegexOptions.Singleline;
            public const System.Text.RegularExpressions.RegexOptions NonBacktracking = (System.Text.RegularExpressions.RegexOptions)1024;
        }

        private static readonly Regex htmlLinks = new("<a\\b[^>]*?href\\s*=\\s*[\"'](?<target>[^\"']+)[\"'][^>]*>(?<label>.*?)</a\\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex htmlFormatting = new("<(?<close>/)?(?<tag>br|div|tr|ul|ol|p|li|strong|b|em|i|code|td|th)\\b[^>]*>", RegexOptions.IgnoreCase);
        private static readonly Regex htmlTags = new("</?(?:a|b|br|blockquote|body|code|div|em|font|h[1-6]|head|html|i|img|li|ol|p|pre|s|small|span|strong|sub|sup|table|tbody|td|th|thead|tr|u|ul)\\b[^>]*>", RegexOptions.IgnoreCase);

        private static partial Regex HtmlLinks() => htmlLinks;
        private static partial Regex HtmlFormatting() => htmlFormatting;
        private static partial Regex HtmlTags() => htmlTags;
    }
}

namespace BugTrackerApi.Implementations.GitLab
{
    internal sealed partial class GitLabApi
    {
        private static class RegexOptions
        {
            public const System.Text.RegularExpressions.RegexOptions Multiline = System.Text.RegularExpressions.RegexOptions.Multiline;
            public const System.Text.RegularExpressions.RegexOptions NonBacktracking = (System.Text.RegularExpressions.RegexOptions)1024;
        }

        private static readonly Regex quickActionLines = new(@"^(?<indent>[ \t]*)/(?<command>[a-zA-Z][a-zA-Z0-9_]*(?:[ \t]|$))", RegexOptions.Multiline);
        private static readonly Regex markdownLinks = new(@"\]\(<?(?<url>[^\s<>\)]+)>?\)");

        private static partial Regex QuickActionLines() => quickActionLines;
        private static partial Regex MarkdownLinks() => markdownLinks;
    }
}
namespace BugTrackerApi
{
    // BCL members of newer .NET that the code here calls. They sit in the assembly's root namespace, so they are
    // found before the imported ones (and before Internals.StringExtensions.Replace, which does the same).
    internal static class CollectionExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default)
            => dictionary.TryGetValue(key, out var value) ? value : defaultValue;
    }

    internal static class Net48Polyfills
    {
        extension(char)
        {
            public static bool IsAsciiDigit(char c) => c >= '0' && c <= '9';
            public static bool IsAsciiLetterOrDigit(char c) => c < 128 && char.IsLetterOrDigit(c);
            public static bool IsAsciiHexDigit(char c) => char.IsAsciiDigit(c) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
        }

        extension(double)
        {
            public static bool IsFinite(double d) => !double.IsNaN(d) && !double.IsInfinity(d);
        }

        extension(HttpMethod)
        {
            public static HttpMethod Patch => new HttpMethod("PATCH");
        }

        extension(StringSplitOptions)
        {
            // Handled by the Split below; net48's own Split rejects the flag.
            public static StringSplitOptions TrimEntries => (StringSplitOptions)2;
        }

        /// <summary>
        /// net48's HttpClient wraps the WebException, whose status names the kind of failure.
        /// </summary>
        extension(HttpRequestException exception)
        {
            public System.Net.WebExceptionStatus HttpRequestError => (exception.InnerException as System.Net.WebException)?.Status ?? System.Net.WebExceptionStatus.UnknownError;
        }

        public static string[] Split(this string s, char separator, StringSplitOptions options)
        {
            var parts = s.Split(new[] { separator }, StringSplitOptions.None).Select(part => ((int)options & 2) != 0 ? part.Trim() : part);
            return ((int)options & 1) != 0 ? parts.Where(part => part.Length > 0).ToArray() : parts.ToArray();
        }

        public static string Replace(this string s, string oldValue, string newValue, StringComparison comparison)
            => Internals.StringExtensions.Replace(s, oldValue, newValue, comparison);

        public static IEnumerable<T[]> Chunk<T>(this IEnumerable<T> source, int size)
        {
            var chunk = new List<T>(size);
            foreach (var item in source)
            {
                chunk.Add(item);
                if (chunk.Count == size) { yield return chunk.ToArray(); chunk.Clear(); }
            }
            if (chunk.Count > 0) yield return chunk.ToArray();
        }

        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }

        extension(int)
        {
            public static bool TryParse(ReadOnlySpan<char> s, System.Globalization.NumberStyles style, IFormatProvider provider, out int result)
                => int.TryParse(s.ToString(), style, provider, out result);
        }
    }

    /// <summary>
    /// .NET Framework's handler: it has no connect timeout or pool lifetime of its own, so those two settings are
    /// only kept.
    /// </summary>
    internal sealed class SocketsHttpHandler : HttpClientHandler
    {
        public TimeSpan PooledConnectionLifetime { get; set; }

        public TimeSpan ConnectTimeout { get; set; }
    }
}
#endif
