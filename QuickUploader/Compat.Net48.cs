#if NETFRAMEWORK
using System.IO;
using System.Text.RegularExpressions;

namespace QuickUploader.RuntimeBase.Sys
{
    // net48 has no regex source generator: the [GeneratedRegex] methods of StringHelper, implemented here.
    internal static partial class StringHelper
    {
        private static readonly Regex whiteSpaceRegex = new(@"\s+", RegexOptions.Compiled);

        private static partial Regex WhiteSpaceRegex() => whiteSpaceRegex;
    }
}

namespace System
{
    // Span, Memory and async-dispose members of newer .NET that this assembly calls.
    internal static class QuickUploaderNet48Compat
    {
        extension(string)
        {
            public static string Join(string separator, ReadOnlySpan<string> values) => string.Join(separator, values.ToArray());
        }

        extension(Convert)
        {
            public static bool TryFromBase64String(string s, Span<byte> bytes, out int bytesWritten)
            {
                bytesWritten = 0;
                byte[] decoded;
                try
                {
                    decoded = Convert.FromBase64String(s);
                }
                catch (FormatException)
                {
                    return false;
                }
                if (decoded.Length > bytes.Length) return false;
                decoded.CopyTo(bytes);
                bytesWritten = decoded.Length;
                return true;
            }
        }

        public static Threading.Tasks.Task<int> ReadAsync(this Stream stream, Memory<byte> buffer, Threading.CancellationToken cancellationToken)
            => Runtime.InteropServices.MemoryMarshal.TryGetArray<byte>(buffer, out var segment)
                ? stream.ReadAsync(segment.Array, segment.Offset, segment.Count, cancellationToken)
                : throw new NotSupportedException();

        public static Threading.Tasks.ValueTask DisposeAsync(this Stream stream)
        {
            stream.Dispose();
            return default;
        }
    }
}
#endif
