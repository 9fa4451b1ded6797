/*
 * Reads an HTTP response body into a string while capping its size. A declared Content-Length
 * above the limit fails before any reading, and otherwise the stream is copied through a pooled
 * buffer with the running total checked before each write. The bytes are decoded as strict UTF-8,
 * so invalid sequences throw instead of becoming replacement characters.
 */
using System;
using System.Buffers;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SybeNix.WebMvcApplication.Code.AI.Transport;

public static class AiHttpContentReader
{
    public const int DefaultMaximumResponseBytes = 4 * 1024 * 1024;

    private static readonly Encoding StrictUtf8 = new UTF8Encoding(
        encoderShouldEmitUTF8Identifier: false,
        throwOnInvalidBytes: true);

    public static async Task<string> ReadUtf8Async(
        HttpContent content,
        int maximumBytes = DefaultMaximumResponseBytes,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(content);

        if (maximumBytes < 1)
        {
            throw new ArgumentOutOfRangeException(nameof(maximumBytes));
        }

        // Content-Length is nullable, and when it is absent this comparison is false, leaving the
        // streaming check to enforce the limit.
        if (content.Headers.ContentLength > maximumBytes)
        {
            throw new InvalidDataException(
                "Die Providerantwort überschreitet das zulässige Größenlimit.");
        }

        await using var source = await content.ReadAsStreamAsync(cancellationToken);
        // Initial capacity is capped at 64 KiB, so a large limit does not preallocate its full
        // size.
        using var target = new MemoryStream(Math.Min(maximumBytes, 64 * 1024));
        var buffer = ArrayPool<byte>.Shared.Rent(16 * 1024);

        try
        {
            while (true)
            {
                var read = await source.ReadAsync(
                    buffer.AsMemory(0, buffer.Length),
                    cancellationToken);

                if (read == 0)
                {
                    break;
                }

                // The check runs before writing, so the stream never holds more than maximumBytes.
                // For example, with a 4 MiB limit already filled, any further byte throws.
                if (target.Length + read > maximumBytes)
                {
                    throw new InvalidDataException(
                        "Die Providerantwort überschreitet das zulässige Größenlimit.");
                }

                await target.WriteAsync(
                    buffer.AsMemory(0, read),
                    cancellationToken);
            }

            // GetBuffer avoids a copy, but it may be longer than the data, hence the explicit
            // length.
            return StrictUtf8.GetString(
                target.GetBuffer(),
                0,
                checked((int)target.Length));
        }
        finally
        {
            // The rented buffer goes back to the pool even when reading, the limit or decoding
            // throws.
            ArrayPool<byte>.Shared.Return(buffer);
        }
    }
}
