// What .NET Framework 4.8 lacks and SybeNix.Runtime calls; net48 only.
#if NETFRAMEWORK
#nullable enable
using System.IO;
using System.Net.Mail;
using System.Runtime.CompilerServices;

namespace SybeNix.Runtime
{
    internal static class RuntimeNet48Compat
    {
        public static IOrderedEnumerable<T> Order<T>(this IEnumerable<T> source) => source.OrderBy(item => item);

        public static IOrderedEnumerable<T> Order<T>(this IEnumerable<T> source, IComparer<T>? comparer) => source.OrderBy(item => item, comparer);

        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector, IEqualityComparer<TKey>? comparer = null)
        {
            var seen = new HashSet<TKey>(comparer);
            foreach (var item in source)
                if (seen.Add(keySelector(item))) yield return item;
        }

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

        public static TValue GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default!) =>
            dictionary.TryGetValue(key, out var value) ? value : defaultValue;

        public static bool TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary.ContainsKey(key)) return false;
            dictionary.Add(key, value);
            return true;
        }

        public static bool TryDequeue<T>(this Queue<T> queue, out T result)
        {
            if (queue.Count == 0) { result = default!; return false; }
            result = queue.Dequeue();
            return true;
        }

        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }

        public static bool TryPop<T>(this Stack<T> stack, out T result)
        {
            if (stack.Count == 0) { result = default!; return false; }
            result = stack.Pop();
            return true;
        }

        public static string[] Split(this string s, char separator, int count) => s.Split(new[] { separator }, count);

        public static bool Remove<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, out TValue value) =>
            dictionary.TryGetValue(key, out value) && dictionary.Remove(key);

        public static bool TryAdd<TKey, TValue>(this SortedDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary.ContainsKey(key)) return false;
            dictionary.Add(key, value);
            return true;
        }

        public static IEnumerable<(TFirst First, TSecond Second)> Zip<TFirst, TSecond>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second) =>
            first.Zip(second, (a, b) => (a, b));

        public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate, TSource defaultValue)
        {
            foreach (var item in source)
                if (predicate(item)) return item;
            return defaultValue;
        }

        extension(File)
        {
            public static void Move(string sourceFileName, string destFileName, bool overwrite)
            {
                if (overwrite && File.Exists(destFileName)) File.Delete(destFileName);
                File.Move(sourceFileName, destFileName);
            }
        }

        extension(System.Security.Cryptography.SHA256)
        {
            public static byte[] HashData(Stream stream)
            {
                using var sha = System.Security.Cryptography.SHA256.Create();
                return sha.ComputeHash(stream);
            }
        }

        extension(double)
        {
            public static bool IsFinite(double d) => !double.IsNaN(d) && !double.IsInfinity(d);
        }

        public static IEnumerable<TResult> Select<TResult>(this System.Text.RegularExpressions.MatchCollection matches, Func<System.Text.RegularExpressions.Match, TResult> selector) =>
            matches.Cast<System.Text.RegularExpressions.Match>().Select(selector);

        public static bool Contains(this ReadOnlySpan<char> span, char value) => span.IndexOf(value) >= 0;

        extension(Convert)
        {
            public static string ToBase64String(Span<byte> bytes) => Convert.ToBase64String(bytes.ToArray());

            public static bool TryFromBase64Chars(ReadOnlySpan<char> chars, Span<byte> bytes, out int bytesWritten)
            {
                bytesWritten = 0;
                byte[] data;
                try { data = Convert.FromBase64String(chars.ToString()); }
                catch (FormatException) { return false; }
                if (data.Length > bytes.Length) return false;
                data.CopyTo(bytes);
                bytesWritten = data.Length;
                return true;
            }
        }

        extension(System.Security.Cryptography.Rfc2898DeriveBytes)
        {
            public static void Pbkdf2(ReadOnlySpan<char> password, ReadOnlySpan<byte> salt, Span<byte> destination, int iterations, System.Security.Cryptography.HashAlgorithmName hashAlgorithm)
            {
                using var derive = new System.Security.Cryptography.Rfc2898DeriveBytes(password.ToString(), salt.ToArray(), iterations, hashAlgorithm);
                derive.GetBytes(destination.Length).CopyTo(destination);
            }
        }

        extension(Guid)
        {
            public static bool TryParseExact(ReadOnlySpan<char> input, string format, out Guid result) => Guid.TryParseExact(input.ToString(), format, out result);
        }

        public static bool Remove<TKey, TValue>(this SortedDictionary<TKey, TValue> dictionary, TKey key, out TValue value) =>
            dictionary.TryGetValue(key, out value) && dictionary.Remove(key);

        extension(System.Text.Encoding encoding)
        {
            public ReadOnlySpan<byte> Preamble => encoding.GetPreamble();
        }

        public static string[] Split(this string s, char separator, StringSplitOptions options) => s.Split(new[] { separator }, options);

        public static string ReplaceLineEndings(this string s, string replacementText) =>
            s.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", replacementText);

        public static void ReadExactly(this Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0) throw new EndOfStreamException();
                read += n;
            }
        }

        public static void Write(this Stream stream, byte[] buffer) => stream.Write(buffer, 0, buffer.Length);

        public static int Read(this Stream stream, byte[] buffer) => stream.Read(buffer, 0, buffer.Length);

        extension(System.Security.Cryptography.RandomNumberGenerator)
        {
            public static void Fill(Span<byte> data) => System.Security.Cryptography.RandomNumberGenerator.GetBytes(data.Length).CopyTo(data);

            public static byte[] GetBytes(int count)
            {
                var data = new byte[count];
                using var rng = System.Security.Cryptography.RandomNumberGenerator.Create();
                rng.GetBytes(data);
                return data;
            }
        }

        extension(string)
        {
            public static string Join<T>(char separator, IEnumerable<T> values) => string.Join(separator.ToString(), values);
        }

        extension(Enum)
        {
            public static bool IsDefined<TEnum>(TEnum value) where TEnum : struct, Enum => Enum.IsDefined(typeof(TEnum), value);

            public static TEnum Parse<TEnum>(string value) where TEnum : struct => (TEnum)Enum.Parse(typeof(TEnum), value);

            public static TEnum Parse<TEnum>(string value, bool ignoreCase) where TEnum : struct => (TEnum)Enum.Parse(typeof(TEnum), value, ignoreCase);
        }

        extension(Math)
        {
            public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        }

        extension(char)
        {
            public static bool IsAsciiLetter(char c) => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');

            public static bool IsAsciiLetterOrDigit(char c) => char.IsAsciiLetter(c) || (c >= '0' && c <= '9');

            public static bool IsAsciiDigit(char c) => c >= '0' && c <= '9';

            public static bool IsAsciiLetterUpper(char c) => c >= 'A' && c <= 'Z';

            public static bool IsAsciiHexDigit(char c) => char.IsAsciiDigit(c) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
        }

        extension(DateTime)
        {
            public static DateTime UnixEpoch => new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }

        extension(ArgumentOutOfRangeException)
        {
            public static void ThrowIfLessThan<T>(T value, T other, [CallerArgumentExpression(nameof(value))] string? paramName = null) where T : IComparable<T>
            {
                if (value.CompareTo(other) < 0) throw new ArgumentOutOfRangeException(paramName, value, null);
            }

            public static void ThrowIfNegative(int value, [CallerArgumentExpression(nameof(value))] string? paramName = null)
            {
                if (value < 0) throw new ArgumentOutOfRangeException(paramName, value, null);
            }

            public static void ThrowIfNegativeOrZero(int value, [CallerArgumentExpression(nameof(value))] string? paramName = null)
            {
                if (value <= 0) throw new ArgumentOutOfRangeException(paramName, value, null);
            }

            public static void ThrowIfGreaterThan<T>(T value, T other, [CallerArgumentExpression(nameof(value))] string? paramName = null) where T : IComparable<T>
            {
                if (value.CompareTo(other) > 0) throw new ArgumentOutOfRangeException(paramName, value, null);
            }
        }

        extension(MailAddress)
        {
            public static bool TryCreate(string? address, out MailAddress? result)
            {
                try { result = string.IsNullOrEmpty(address) ? null : new MailAddress(address); }
                catch (FormatException) { result = null; }
                return result != null;
            }
        }

        extension(Path)
        {
            public static string GetFullPath(string path, string basePath) => Path.GetFullPath(Path.Combine(basePath, path));

            public static string TrimEndingDirectorySeparator(string path) =>
                path.Length > 1 && (path[path.Length - 1] == Path.DirectorySeparatorChar || path[path.Length - 1] == Path.AltDirectorySeparatorChar) && path != Path.GetPathRoot(path)
                    ? path.Substring(0, path.Length - 1) : path;

            public static string GetRelativePath(string relativeTo, string path)
            {
                var from = new Uri(AppendSeparator(Path.GetFullPath(relativeTo)));
                var to = new Uri(Path.GetFullPath(path));
                return Uri.UnescapeDataString(from.MakeRelativeUri(to).ToString()).Replace('/', Path.DirectorySeparatorChar);
            }
        }

        private static string AppendSeparator(string path) =>
            path.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) ? path : path + Path.DirectorySeparatorChar;
    }

    /// <summary>Compares without an early exit, so the time taken does not tell where the values differ.</summary>
    internal static class CryptographicOperations
    {
        public static bool FixedTimeEquals(ReadOnlySpan<byte> left, ReadOnlySpan<byte> right)
        {
            if (left.Length != right.Length) return false;
            int difference = 0;
            for (int i = 0; i < left.Length; i++) difference |= left[i] ^ right[i];
            return difference == 0;
        }
    }

    internal sealed class ReferenceEqualityComparer : IEqualityComparer<object?>
    {
        public static ReferenceEqualityComparer Instance { get; } = new ReferenceEqualityComparer();

        public new bool Equals(object? x, object? y) => ReferenceEquals(x, y);

        public int GetHashCode(object? obj) => RuntimeHelpers.GetHashCode(obj!);
    }
}

namespace System.Collections.Generic
{
    /// <summary>
    /// The read-only set view of .NET 5+: callers return and pass HashSets as it, so it wraps one. Public, as the public methods that return it are.
    /// </summary>
    public sealed class IReadOnlySet<T> : IReadOnlyCollection<T>
    {
        private readonly HashSet<T> _set;

        private IReadOnlySet(HashSet<T> set) => _set = set;

        public static implicit operator IReadOnlySet<T>(HashSet<T> set) => set == null ? null : new IReadOnlySet<T>(set);

        public int Count => _set.Count;

        public bool Contains(T item) => _set.Contains(item);

        public IEnumerator<T> GetEnumerator() => _set.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _set.GetEnumerator();
    }

    /// <summary>
    /// The .NET 6 priority queue, lowest priority first, as far as callers use it.
    /// </summary>
    internal sealed class PriorityQueue<TElement, TPriority>
    {
        private readonly SortedDictionary<TPriority, Queue<TElement>> _queues = new SortedDictionary<TPriority, Queue<TElement>>();

        public void Enqueue(TElement element, TPriority priority)
        {
            if (!_queues.TryGetValue(priority, out var queue))
                _queues[priority] = queue = new Queue<TElement>();
            queue.Enqueue(element);
        }

        public bool TryDequeue(out TElement element, out TPriority priority)
        {
            foreach (var pair in _queues)
            {
                element = pair.Value.Dequeue();
                priority = pair.Key;
                if (pair.Value.Count == 0) _queues.Remove(pair.Key);
                return true;
            }

            element = default!;
            priority = default!;
            return false;
        }
    }
}
#endif
