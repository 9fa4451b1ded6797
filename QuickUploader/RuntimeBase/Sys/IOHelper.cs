/*
 * Converts between files, streams and base64 text. Both write methods reject null or empty base64
 * and decode the whole string before writing. ReadStreamToBase64 buffers the stream through
 * ReadFully and returns null for a null stream but an empty string for an empty one.
 */
namespace QuickUploader.RuntimeBase.Sys;

internal static class IOHelper
{
    public static string ReadFileToBase64(string filePath)
    {
        if (filePath is null)
        {
            throw new ArgumentNullException("filePath");
        }

        if (!File.Exists(filePath))
        {
            throw new FileNotFoundException("File not found.", filePath);
        }

        // Loads the whole file into memory before encoding it.
        return Convert.ToBase64String(File.ReadAllBytes(filePath));
    }

    public static async Task WriteBase64ToStream(string base64, Stream output)
    {
        if (string.IsNullOrEmpty(base64))
        {
            throw new ArgumentNullException("base64");
        }

        if (output is null)
        {
            throw new ArgumentNullException("output");
        }

        var rawBytes = Convert.FromBase64String(base64);

        // Writes at the stream's current position and leaves the stream open; the caller owns
        // flushing and disposal.
        await output.WriteAsync(rawBytes, 0, rawBytes.Length);
    }

    public static void WriteBase64ToFile(string base64, string filePath)
    {
        if (string.IsNullOrEmpty(base64))
        {
            throw new ArgumentNullException("base64");
        }

        if (string.IsNullOrEmpty(filePath))
        {
            throw new ArgumentNullException("filePath");
        }

        // Path.GetDirectoryName returns an empty string for a bare file name.
        // Directory.CreateDirectory throws on an empty path, so a bare name skips it.
        var directory = Path.GetDirectoryName(filePath);
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }

        var rawBytes = Convert.FromBase64String(base64);
        // Replaces any existing file at that path.
        File.WriteAllBytes(filePath, rawBytes);
    }

    public static async Task<string> ReadStreamToBase64(Stream input)
    {
        if (input is null)
        {
            return null;
        }

        var bytes = await ReadFully(input);
        if (bytes == null)
        {
            return null;
        }

        if (bytes.Length == 0)
        {
            return string.Empty;
        }

        return Convert.ToBase64String(bytes);
    }

    public static async Task<byte[]> ReadFully(Stream input)
    {
        if (input is null)
        {
            return null;
        }

        // Copies in 16 KB chunks from the current position until ReadAsync reports zero bytes, so
        // the result holds only the unread remainder.
        var buffer = new byte[16 * 1024];
        using var ms = new MemoryStream();

        int read;
        while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
        {
            await ms.WriteAsync(buffer, 0, read);
        }

        return ms.ToArray();
    }
}
