// Compat file for net48: BCL members that .NET Framework 4.8 lacks and that the code calls.
// Compiled into every net48 project as internal types, so no assembly exports them.
#if NETFRAMEWORK
#nullable enable
using System.Runtime.CompilerServices;

namespace System.Threading
{
    /// <summary>The lock type of newer .NET, here on Monitor.</summary>
    internal sealed class Lock
    {
        private readonly object _sync = new object();
        public void Enter() => Monitor.Enter(_sync);
        public bool TryEnter() => Monitor.TryEnter(_sync);
        public void Exit() => Monitor.Exit(_sync);
        public bool IsHeldByCurrentThread => Monitor.IsEntered(_sync);
        public Scope EnterScope() { Monitor.Enter(_sync); return new Scope(this); }

        public ref struct Scope
        {
            private Lock? _owner;
            internal Scope(Lock owner) => _owner = owner;
            public void Dispose() { var o = _owner; _owner = null; o?.Exit(); }
        }
    }
}

namespace System
{
    /// <summary>
    /// TrimEntries with the options it is combined with: net48's Split rejects the flag, so it has a type of its own.
    /// </summary>
    internal readonly struct TrimmedStringSplitOptions
    {
        public TrimmedStringSplitOptions(StringSplitOptions other) => Other = other;

        public StringSplitOptions Other { get; }

        public static TrimmedStringSplitOptions operator |(StringSplitOptions left, TrimmedStringSplitOptions right) => new(left | right.Other);

        public static TrimmedStringSplitOptions operator |(TrimmedStringSplitOptions left, StringSplitOptions right) => new(left.Other | right);
    }

    internal static class Net48CompatExtensions
    {
        extension(ArgumentNullException)
        {
            public static void ThrowIfNull(object? argument, [CallerArgumentExpression(nameof(argument))] string? paramName = null)
            {
                if (argument is null) throw new ArgumentNullException(paramName);
            }
        }

        extension(ArgumentException)
        {
            public static void ThrowIfNullOrEmpty(string? argument, [CallerArgumentExpression(nameof(argument))] string? paramName = null)
            {
                if (argument is null) throw new ArgumentNullException(paramName);
                if (argument.Length == 0) throw new ArgumentException("The value cannot be an empty string.", paramName);
            }

            public static void ThrowIfNullOrWhiteSpace(string? argument, [CallerArgumentExpression(nameof(argument))] string? paramName = null)
            {
                if (argument is null) throw new ArgumentNullException(paramName);
                if (string.IsNullOrWhiteSpace(argument)) throw new ArgumentException("The value cannot be empty or white space.", paramName);
            }
        }

        extension(ObjectDisposedException)
        {
            public static void ThrowIf(bool condition, object instance)
            {
                if (condition) throw new ObjectDisposedException(instance?.GetType().FullName);
            }
        }

        extension(string)
        {
            public static string Join(char separator, IEnumerable<string?> values) => string.Join(separator.ToString(), values);
        }

        extension(StringSplitOptions)
        {
            /// <summary>Trims each part; the flag of its own type picks the Splits below.</summary>
            public static TrimmedStringSplitOptions TrimEntries => default;
        }

        public static string[] Split(this string s, char[] separator, TrimmedStringSplitOptions options) =>
            Trimmed(s.Split(separator, StringSplitOptions.None), options.Other);

        public static string[] Split(this string s, string[] separator, TrimmedStringSplitOptions options) =>
            Trimmed(s.Split(separator, StringSplitOptions.None), options.Other);

        private static string[] Trimmed(string[] parts, StringSplitOptions other) =>
            System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(System.Linq.Enumerable.Select(parts, part => part.Trim()),
                part => (other & StringSplitOptions.RemoveEmptyEntries) == 0 || part.Length > 0));

        public static bool StartsWith(this string s, char value) => s.Length > 0 && s[0] == value;

        public static bool EndsWith(this string s, char value) => s.Length > 0 && s[s.Length - 1] == value;

        [ThreadStatic] private static Random? _sharedRandom;

        extension(Random)
        {
            /// <summary>One instance per thread, since Random is not thread-safe on net48.</summary>
            public static Random Shared => _sharedRandom ??= new Random(Guid.NewGuid().GetHashCode());
        }

        extension(System.Security.Cryptography.RandomNumberGenerator)
        {
            public static void Fill(byte[] data)
            {
                using var rng = System.Security.Cryptography.RandomNumberGenerator.Create();
                rng.GetBytes(data);
            }
        }

        public static string Replace(this string s, string oldValue, string newValue, StringComparison comparisonType)
        {
            var result = new System.Text.StringBuilder();
            int start = 0, index;
            while ((index = s.IndexOf(oldValue, start, comparisonType)) >= 0)
            {
                result.Append(s, start, index - start).Append(newValue);
                start = index + oldValue.Length;
            }
            return result.Append(s, start, s.Length - start).ToString();
        }

        extension(Convert)
        {
            public static string ToHexString(byte[] inArray) => BitConverter.ToString(inArray).Replace("-", "");
        }

        extension(System.IO.File)
        {
            public static System.Threading.Tasks.Task WriteAllBytesAsync(string path, byte[] bytes, System.Threading.CancellationToken cancellationToken = default)
            {
                System.IO.File.WriteAllBytes(path, bytes);
                return System.Threading.Tasks.Task.CompletedTask;
            }
        }

        extension(System.Security.Cryptography.SHA256)
        {
            public static byte[] HashData(byte[] source)
            {
                using var sha = System.Security.Cryptography.SHA256.Create();
                return sha.ComputeHash(source);
            }
        }
    }
}

namespace System.Text.RegularExpressions
{
    /// <summary>Lets [GeneratedRegex] partial methods compile on net48; each assembly implements them in its own compat file.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    internal sealed class GeneratedRegexAttribute : Attribute
    {
        public GeneratedRegexAttribute(string pattern) { }
        public GeneratedRegexAttribute(string pattern, RegexOptions options) { }
    }
}

#if WINFORMS_COMPAT
namespace System.Windows.Forms
{
    /// <summary>The DPI awareness modes of newer WinForms (projects that define WINFORMS_COMPAT).</summary>
    internal enum HighDpiMode
    {
        DpiUnaware,
        SystemAware,
        PerMonitor,
        PerMonitorV2,
        DpiUnawareGdiScaled,
    }

    internal static class Net48WinFormsCompatExtensions
    {
        extension(Application)
        {
            /// <summary>
            /// net48's WinForms (and Mono's) has no DPI mode to switch at run time: the process keeps the
            /// awareness its manifest or runtime gives it, which under Mono is the screens' real pixels.
            /// </summary>
            public static bool SetHighDpiMode(HighDpiMode highDpiMode) => true;
        }
    }
}
#endif
#endif
