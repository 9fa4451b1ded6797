using System.Buffers.Binary;
using System.IO;
using System.Text.Json;
using SybeNix.LocalBridge.Protocol;

namespace SybeNix.LocalBridge;

/// <summary>
/// The native-messaging host the browser starts: each message is a 4-byte little-endian length
/// followed by that many bytes of UTF-8 JSON, on stdin for requests and stdout for replies. The
/// browser passes the calling extension's origin as an argument.
/// </summary>
internal static class Program
{
    // The browser sends at most 64 MiB in one message.
    private const int MaximumRequestBytes = 64 * 1024 * 1024;

    [STAThread]
    private static int Main(string[] args)
    {
        if (!BridgeCallerValidator.IsAllowed(BridgeCallerValidator.FindCallerOrigin(args)))
        {
            Console.Error.WriteLine("The calling browser extension is not allowed.");
            return 1;
        }

        var handler = new BridgeRequestHandler();
        using var input = Console.OpenStandardInput();
        using var output = Console.OpenStandardOutput();
        while (ReadFrame(input) is { } payload)
        {
            NativeMessageResponse response;
            try
            {
                response = handler.Handle(payload);
            }
            catch (Exception)
            {
                // Handle lets unexpected exceptions through; the host answers and keeps running so
                // that jobs already started are not lost.
                response = NativeMessageResponse.Failure(string.Empty, "internal_error", "The bridge could not handle the request.");
            }

            var reply = JsonSerializer.SerializeToUtf8Bytes(response, NativeMessageJson.Options);
            var length = new byte[4];
            BinaryPrimitives.WriteInt32LittleEndian(length, reply.Length);
            output.Write(length, 0, length.Length);
            output.Write(reply, 0, reply.Length);
            output.Flush();
        }

        return 0;
    }

    /// <summary>Returns null when the browser closed stdin, which ends the host.</summary>
    private static byte[]? ReadFrame(Stream input)
    {
        var header = new byte[4];
        if (!ReadExactly(input, header))
        {
            return null;
        }

        var length = BinaryPrimitives.ReadInt32LittleEndian(header);
        if (length < 0 || length > MaximumRequestBytes)
        {
            throw new InvalidDataException("The native message is too large.");
        }

        var payload = new byte[length];
        return ReadExactly(input, payload) ? payload : null;
    }

    private static bool ReadExactly(Stream input, byte[] buffer)
    {
        var offset = 0;
        while (offset < buffer.Length)
        {
            var read = input.Read(buffer, offset, buffer.Length - offset);
            if (read == 0)
            {
                return false;
            }
            offset += read;
        }

        return true;
    }
}
