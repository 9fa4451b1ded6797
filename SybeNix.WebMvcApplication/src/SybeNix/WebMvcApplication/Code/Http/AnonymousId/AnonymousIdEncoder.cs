/*
 * Packs an anonymous id and its expiry into a URL-safe Base64 token and unpacks it again. The
 * layout is 8 bytes of UTC file time, a 4-byte length and the UTF-8 id; Decode returns null for
 * empty, malformed, too short or expired input.
 */
using System;
using System.Text;

using Microsoft.AspNetCore.WebUtilities;

namespace SybeNix.WebMvcApplication.Code.Http.AnonymousId;

internal static class AnonymousIdEncoder
{
    internal static string? Encode(AnonymousIdData data)
    {
        if (data == null)
            return null;

        if (string.IsNullOrWhiteSpace(data.AnonymousId))
            return null;

        byte[] anonymousIdBytes = Encoding.UTF8.GetBytes(data.AnonymousId);
        byte[] anonymousIdBytesLength = BitConverter.GetBytes(anonymousIdBytes.Length);

        byte[] expireDateBytes = BitConverter.GetBytes(data.ExpireDate.ToFileTimeUtc());

        // For the id "abcde" this gives 12 + 5 = 17 bytes; BitConverter uses the machine's byte
        // order.
        byte[] bytes = new byte[(8 + 4) + anonymousIdBytes.Length];

        Buffer.BlockCopy(expireDateBytes, 0, bytes, 0, 8);
        Buffer.BlockCopy(anonymousIdBytesLength, 0, bytes, 8, 4);
        Buffer.BlockCopy(anonymousIdBytes, 0, bytes, 12, anonymousIdBytes.Length);

        return WebEncoders.Base64UrlEncode(bytes);
    }

    internal static AnonymousIdData? Decode(string? data)
    {
        if (string.IsNullOrEmpty(data))
            return null;

        try
        {
            byte[] bytes = WebEncoders.Base64UrlDecode(data);

            if (bytes.Length <= 8 + 4)
                return null;

            DateTime expireDate = DateTime.FromFileTimeUtc(BitConverter.ToInt64(bytes, 0));

            if (expireDate < DateTime.UtcNow)
                return null;

            int anonymousIdBytesLength = BitConverter.ToInt32(bytes, 8);

            // Checking against the bytes actually present keeps a wrong length from reading past
            // the buffer; extra trailing bytes are ignored.
            if (anonymousIdBytesLength < 0 || anonymousIdBytesLength > bytes.Length - (8 + 4))
                return null;

            string anonymousId = Encoding.UTF8.GetString(bytes, 8 + 4, anonymousIdBytesLength);

            return new AnonymousIdData(anonymousId, expireDate);
        }
        catch
        {
        }

        return null;
    }
}
