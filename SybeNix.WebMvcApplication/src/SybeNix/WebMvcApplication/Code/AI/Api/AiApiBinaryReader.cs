/*
 * Buffers a request body into a byte array while enforcing an upper size limit and rejecting empty
 * bodies. Oversized or empty input is reported as an InvalidDataException carrying a German user
 * message.
 */
using Microsoft.AspNetCore.Http;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
namespace SybeNix.WebMvcApplication.Code.AI.Api;
public static class AiApiBinaryReader
{
    public static async Task<byte[]> ReadAsync(HttpRequest request, long maximumBytes, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        // The limit must lie between 1 and int.MaxValue so the buffered result fits in one array.
        // A missing Content-Length is null, so that comparison is false and only the streaming
        // check below applies.
        if (maximumBytes is < 1 or > int.MaxValue || request.ContentLength > maximumBytes) throw new InvalidDataException("Der KI-Anhang überschreitet die zulässige Größe.");
        using MemoryStream target = new();
        byte[] buffer = new byte[81920];
        while (true)
        {
            int read = await request.Body.ReadAsync(buffer.AsMemory(), cancellationToken);
            if (read == 0) break;
            await target.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
            // The size is checked after each chunk is written, so up to one 81920-byte chunk past
            // the limit can be buffered before the throw. For example, with a 100000-byte limit,
            // reading 81920 and then 81920 again gives 163840 and throws.
            if (target.Length > maximumBytes) throw new InvalidDataException("Der KI-Anhang überschreitet die zulässige Größe.");
        }
        // A body that delivers zero bytes is rejected, so callers never receive an empty array.
        return target.Length > 0 ? target.ToArray() : throw new InvalidDataException("Der KI-Anhang ist leer.");
    }
}
