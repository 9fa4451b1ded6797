// What .NET Framework 4.8 and Mono's WinForms lack and the desktop client calls; net48 only.
// In the SybeNix.Main namespace, so these are found before MoreLinq's members of the same names.
#if NETFRAMEWORK
#nullable enable
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.Utils;

namespace SybeNix.Main
{
    internal static class MainNet48Compat
    {
        extension(Math)
        {
            public static int Clamp(int value, int min, int max)
            {
                if (min > max) throw new ArgumentException($"'{min}' cannot be greater than {max}.");
                return value < min ? min : value > max ? max : value;
            }

            public static double Clamp(double value, double min, double max)
            {
                if (min > max) throw new ArgumentException($"'{min}' cannot be greater than {max}.");
                return value < min ? min : value > max ? max : value;
            }

            public static float Clamp(float value, float min, float max)
            {
                if (min > max) throw new ArgumentException($"'{min}' cannot be greater than {max}.");
                return value < min ? min : value > max ? max : value;
            }
        }

        extension(Enum)
        {
            public static TEnum[] GetValues<TEnum>() where TEnum : struct, Enum => (TEnum[])Enum.GetValues(typeof(TEnum));

            public static bool IsDefined<TEnum>(TEnum value) where TEnum : struct, Enum => Enum.IsDefined(typeof(TEnum), value);
        }

        extension(Environment)
        {
            /// <summary>Milliseconds of a monotonic clock that, unlike TickCount, doesn't wrap.</summary>
            public static long TickCount64 => Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000);
        }

        /// <summary>Enumerable.Order of newer .NET: the elements in ascending order of the default comparer.</summary>
        public static IOrderedEnumerable<T> Order<T>(this IEnumerable<T> source) => source.OrderBy(item => item);

        public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> source, int count)
        {
            var last = new Queue<T>();
            foreach (var item in source)
            {
                last.Enqueue(item);
                if (last.Count > count) last.Dequeue();
            }
            return last;
        }

        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector, IEqualityComparer<TKey>? comparer = null)
        {
            var seen = new HashSet<TKey>(comparer);
            foreach (var item in source)
                if (seen.Add(keySelector(item))) yield return item;
        }

        extension(Enumerable)
        {
            public static IEnumerable<T> DistinctBy<T, TKey>(IEnumerable<T> source, Func<T, TKey> keySelector) =>
                MainNet48Compat.DistinctBy(source, keySelector);
        }

        /// <summary>Enumerable.ToHashSet, found here before MoreLinq's member of the same name.</summary>
        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source) => new(source);

        extension(ArgumentOutOfRangeException)
        {
            public static void ThrowIfNegativeOrZero(int value, string? paramName = null)
            {
                if (value <= 0) throw new ArgumentOutOfRangeException(paramName ?? nameof(value), value, "The value must be greater than zero.");
            }
        }

        /// <summary>CollectionExtensions.GetValueOrDefault of newer .NET: the key's value, or the type's default.</summary>
        public static TValue? GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key) where TKey : notnull =>
            dictionary.TryGetValue(key, out var value) ? value : default;

        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }

        public static string[] Split(this string s, char separator, int count) => s.Split(new[] { separator }, count);

        extension(StringSplitOptions)
        {
            // net48's own Split rejects the flag: a value of another type, so that the Split below takes it.
            public static TrimmingSplitOptions TrimEntries => new(StringSplitOptions.None);
        }

        /// <summary>Split with TrimEntries: each entry trimmed, then, with RemoveEmptyEntries, the empty ones dropped.</summary>
        public static string[] Split(this string s, char[] separator, TrimmingSplitOptions options) =>
            Trimmed(s.Split(separator, StringSplitOptions.None), options);

        public static string[] Split(this string s, string[] separator, TrimmingSplitOptions options) =>
            Trimmed(s.Split(separator, StringSplitOptions.None), options);

        private static string[] Trimmed(string[] parts, TrimmingSplitOptions options)
        {
            var trimmed = parts.Select(part => part.Trim());
            return (options.Options & StringSplitOptions.RemoveEmptyEntries) != 0 ? trimmed.Where(part => part.Length > 0).ToArray() : trimmed.ToArray();
        }

        public static void AddOrUpdate<TKey, TValue>(this ConditionalWeakTable<TKey, TValue> table, TKey key, TValue value)
            where TKey : class where TValue : class
        {
            table.Remove(key);
            table.Add(key, value);
        }

        public static void ReadExactly(this Stream stream, byte[] buffer)
        {
            for (int read = 0, count; read < buffer.Length; read += count)
                if ((count = stream.Read(buffer, read, buffer.Length - read)) == 0) throw new EndOfStreamException();
        }

        public static Task WriteAsync(this Stream stream, byte[] buffer) => stream.WriteAsync(buffer, 0, buffer.Length);

        extension(File)
        {
            public static void Move(string sourceFileName, string destFileName, bool overwrite)
            {
                if (overwrite && File.Exists(destFileName)) File.Delete(destFileName);
                File.Move(sourceFileName, destFileName);
            }
        }

        extension(Path)
        {
            public static string GetFullPath(string path, string basePath) => Path.GetFullPath(Path.Combine(basePath, path));

            public static string TrimEndingDirectorySeparator(string path) =>
                path.Length > 1 && (path[path.Length - 1] == Path.DirectorySeparatorChar || path[path.Length - 1] == Path.AltDirectorySeparatorChar) && path != Path.GetPathRoot(path)
                    ? path.Substring(0, path.Length - 1) : path;
        }

        extension(ProcessStartInfo startInfo)
        {
            /// <summary>Each added argument is quoted as needed and appended to Arguments.</summary>
            public ProcessArgumentList ArgumentList => new(startInfo);
        }

        extension(Process process)
        {
            /// <summary>The children are found through /proc, where there is one (Linux, where Mono runs); elsewhere only the process itself ends.</summary>
            public void Kill(bool entireProcessTree)
            {
                if (entireProcessTree)
                {
                    foreach (var childId in ChildProcessIds(process.Id))
                    {
                        try { Process.GetProcessById(childId).Kill(true); }
                        catch (ArgumentException) { } // Ended meanwhile.
                        catch (InvalidOperationException) { }
                    }
                }
                process.Kill();
            }
        }

        private static IEnumerable<int> ChildProcessIds(int parentId)
        {
            if (!Directory.Exists("/proc")) yield break;
            foreach (var directory in Directory.GetDirectories("/proc"))
            {
                string stat;
                try { stat = File.ReadAllText(Path.Combine(directory, "stat")); }
                catch (IOException) { continue; }
                catch (UnauthorizedAccessException) { continue; }
                // "pid (name) state ppid …": the name may hold spaces, so the fields are read after its ')'.
                var fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                if (fields.Length > 1 && int.TryParse(fields[1], out var ppid) && ppid == parentId && int.TryParse(Path.GetFileName(directory), out var id))
                    yield return id;
            }
        }

        extension(HttpRequestException exception)
        {
            /// <summary>net48's EnsureSuccessStatusCode keeps the status only in its message ("… 503 (Service Unavailable)."); other failures have none.</summary>
            public HttpStatusCode? StatusCode =>
                Regex.Match(exception.Message, @"\b([1-5]\d\d) \(") is { Success: true } match ? (HttpStatusCode)int.Parse(match.Groups[1].Value) : null;
        }

        extension(HttpClient client)
        {
            public HttpResponseMessage Send(HttpRequestMessage request) => Task.Run(() => client.SendAsync(request)).GetAwaiter().GetResult();
        }

        extension(HttpContent content)
        {
            public Stream ReadAsStream() => Task.Run(() => content.ReadAsStreamAsync()).GetAwaiter().GetResult();
        }

        // The DPI members of newer WinForms, which Mono's WinForms lacks. Mono keeps the one DPI of the screen for the whole
        // run and sends no DPI-change message, so the change events never fire (as in the DevExpress stand-ins' base controls).
        extension(Control control)
        {
            public int DeviceDpi => DpiInfo.ScreenDpi;

            public int LogicalToDeviceUnits(int value) => DpiInfo.Scale(value);

            public Size LogicalToDeviceUnits(Size value) => DpiInfo.Scale(value);

            public DpiChangeEvent<EventHandler> DpiChangedAfterParent { get => DpiChangeEvent<EventHandler>.Instance; set { } }
        }

        extension(Form form)
        {
            public DpiChangeEvent<DpiChangedEventHandler> DpiChanged { get => DpiChangeEvent<DpiChangedEventHandler>.Instance; set { } }
        }
    }

    /// <summary>StringSplitOptions.TrimEntries of newer .NET, with the other options it is combined with.</summary>
    internal readonly struct TrimmingSplitOptions(StringSplitOptions options)
    {
        public StringSplitOptions Options => options;

        public static TrimmingSplitOptions operator |(TrimmingSplitOptions left, StringSplitOptions right) => new(left.Options | right);

        public static TrimmingSplitOptions operator |(StringSplitOptions left, TrimmingSplitOptions right) => new(left | right.Options);
    }

    /// <summary>ProcessStartInfo.ArgumentList of newer .NET: quotes an argument the way the command line is split again.</summary>
    internal sealed class ProcessArgumentList(ProcessStartInfo startInfo)
    {
        public void Add(string argument)
        {
            var quoted = argument.Length > 0 && argument.IndexOfAny([' ', '\t', '\n', '\v', '"']) < 0 ? argument : Quote(argument);
            startInfo.Arguments = string.IsNullOrEmpty(startInfo.Arguments) ? quoted : startInfo.Arguments + " " + quoted;
        }

        private static string Quote(string argument)
        {
            var result = new StringBuilder("\"");
            var backslashes = 0;
            foreach (var c in argument)
            {
                if (c == '\\') { backslashes++; continue; }
                result.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes).Append(c);
                backslashes = 0;
            }
            return result.Append('\\', backslashes * 2).Append('"').ToString();
        }
    }

    /// <summary>A DPI-change event of a control of Mono's WinForms: it takes handlers with += and -=, and never fires (see above).</summary>
    internal sealed class DpiChangeEvent<THandler> where THandler : Delegate
    {
        internal static readonly DpiChangeEvent<THandler> Instance = new();

        public static DpiChangeEvent<THandler> operator +(DpiChangeEvent<THandler> dpiEvent, THandler handler) => dpiEvent;

        public static DpiChangeEvent<THandler> operator -(DpiChangeEvent<THandler> dpiEvent, THandler handler) => dpiEvent;
    }
}

namespace SybeNix.Main.HttpWebServer
{
    /// <summary>
    /// net48's FileStream has no DisposeAsync, which "await using" needs and finds on the type itself only (not as an
    /// extension): in this namespace FileStream is this one, which closes synchronously.
    /// </summary>
    internal sealed class FileStream(string path, FileMode mode, FileAccess access, FileShare share)
        : System.IO.FileStream(path, mode, access, share)
    {
        public Task DisposeAsync()
        {
            Dispose();
            return Task.CompletedTask;
        }
    }
}
namespace SybeNix.Main.Main
{
    public partial class MainForm
    {
        /// <summary>
        /// .NET raises Shown through the message queue, so what its handlers throw (the start's project opening,
        /// a cancelled sign-in, a wrong command-line password) reaches Application.ThreadException; Mono raises it
        /// inside Application.Run before the loop runs, where an exception ends the program. Posting it restores
        /// .NET's order on Mono; Mono keeps what a posted call throws for an EndInvoke that nobody calls, so the
        /// call hands it to Application.ThreadException itself.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            if (Type.GetType("Mono.Runtime") == null) base.OnShown(e);
            else BeginInvoke(new Action(() =>
            {
                try { base.OnShown(e); }
                catch (Exception x) { Application.OnThreadException(x); }
            }));
        }
    }
}
#endif
