/*
 * Creates and checks HMAC-SHA256 signatures that let an inline project image be fetched until a
 * set expiry. The signature covers the project ID, folder name, image ID and Unix expiry, keyed by
 * the API key. TryCreate emits it as lowercase hex. IsValid recomputes it, checks that the expiry
 * falls inside the allowed window, then compares the two in fixed time.
 */
using System;
using System.Buffers;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full
{
    internal static class InlineImageAccessToken
    {
        /// <summary>
        /// Tokens are issued for 24 hours. Validation rejects any expiry further ahead than this
        /// plus the skew.
        /// </summary>
        private static readonly TimeSpan Lifetime = TimeSpan.FromHours(24);
        /// <summary>
        /// Tolerance for clock differences between issuer and validator, applied on both ends of
        /// the window.
        /// </summary>
        private static readonly TimeSpan ClockSkew = TimeSpan.FromMinutes(2);

        public static bool TryCreate(
            string apiKey,
            string projectUniqueId,
            string folderName,
            string imageUniqueId,
            out long expiresUnixSeconds,
            out string signature)
        {
            expiresUnixSeconds = 0;
            signature = string.Empty;
            if (string.IsNullOrWhiteSpace(apiKey))
                return false;

            // The expiry is truncated to whole seconds, and the same seconds value is signed and
            // returned.
            DateTimeOffset expiresAt = DateTimeOffset.UtcNow.Add(Lifetime);
            expiresUnixSeconds = expiresAt.ToUnixTimeSeconds();
            return TryCreate(
                apiKey,
                projectUniqueId,
                folderName,
                imageUniqueId,
                expiresUnixSeconds,
                out signature);
        }

        /// <summary>
        /// This overload lets a caller sign a given expiry, which is how IsValid gets a matching
        /// value.
        /// </summary>
        public static bool TryCreate(
            string apiKey,
            string projectUniqueId,
            string folderName,
            string imageUniqueId,
            long expiresUnixSeconds,
            out string signature)
        {
            signature = string.Empty;
            if (string.IsNullOrWhiteSpace(apiKey))
                return false;

            // The 32-byte HMAC becomes 64 lowercase hex characters.
            signature = Convert.ToHexString(
                ComputeSignature(
                    apiKey,
                    projectUniqueId,
                    folderName,
                    imageUniqueId,
                    expiresUnixSeconds)).ToLowerInvariant();
            return true;
        }

        public static bool IsValid(
            string apiKey,
            string projectUniqueId,
            string folderName,
            string imageUniqueId,
            long expiresUnixSeconds,
            string signature)
        {
            if (string.IsNullOrWhiteSpace(apiKey) || string.IsNullOrWhiteSpace(signature))
                return false;

            // FromUnixTimeSeconds throws outside this range, so out-of-range values are rejected
            // first.
            if (expiresUnixSeconds < DateTimeOffset.MinValue.ToUnixTimeSeconds() ||
                expiresUnixSeconds > DateTimeOffset.MaxValue.ToUnixTimeSeconds())
                return false;

            DateTimeOffset now = DateTimeOffset.UtcNow;
            DateTimeOffset expiresAt = DateTimeOffset.FromUnixTimeSeconds(expiresUnixSeconds);
            // With now at 12:00, an expiry before 11:58 or after 12:02 the next day fails.
            if (expiresAt < now.Subtract(ClockSkew) || expiresAt > now.Add(Lifetime).Add(ClockSkew))
                return false;

            byte[] expectedHash = ComputeSignature(
                apiKey,
                projectUniqueId,
                folderName,
                imageUniqueId,
                expiresUnixSeconds);
            // 32 bytes on the stack, sized from the HMAC output.
            Span<byte> actualHash = stackalloc byte[expectedHash.Length];

            // Uppercase hex also decodes, so validation accepts either case.
            return signature.Length == expectedHash.Length * 2 &&
                TryDecodeHex(signature, actualHash) &&
                CryptographicOperations.FixedTimeEquals(expectedHash, actualHash);
        }

        private static byte[] ComputeSignature(
            string apiKey,
            string projectUniqueId,
            string folderName,
            string imageUniqueId,
            long expiresUnixSeconds)
        {
            // Each field is joined with '\n', and string.Join writes a null field as empty.
            ReadOnlySpan<string?> parts = [
                projectUniqueId,
                folderName,
                imageUniqueId,
                expiresUnixSeconds.ToString(CultureInfo.InvariantCulture),
            ];

            string canonicalValue = string.Join('\n', parts);
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(apiKey));
            return hmac.ComputeHash(Encoding.UTF8.GetBytes(canonicalValue));
        }

        private static bool TryDecodeHex(string value, Span<byte> destination)
        {
            if (value.Length != destination.Length * 2)
                return false;

            for (int i = 0; i < destination.Length; ++i)
            {
                int highNibble = GetHexValue(value[i * 2]);
                int lowNibble = GetHexValue(value[i * 2 + 1]);

                if (highNibble < 0 || lowNibble < 0)
                    return false;

                // For "a3", 10 << 4 | 3 gives 163.
                destination[i] = (byte)(highNibble << 4 | lowNibble);
            }
            return true;
        }

        /// <summary>
        /// Returns -1 for any non-hex character, which makes TryDecodeHex fail.
        /// </summary>
        private static int GetHexValue(char value) => value switch
        {
            >= '0' and <= '9' => value - '0',
            >= 'a' and <= 'f' => value - 'a' + 10,
            >= 'A' and <= 'F' => value - 'A' + 10,
            _ => -1,
        };
    }
}
