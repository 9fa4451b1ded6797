/*
 * Generates, hashes and checks MCP API key secrets, and normalizes labels and timestamps for key
 * records. A secret is a fixed prefix plus 32 random bytes in base64url; only its SHA-256 hash in
 * base64 and its first 18 characters are kept.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public static class McpApiKeySecretHelper
{
    private const string SecretPrefix = "garravio_mcp_";

    public static string GenerateSecret()
    {
        var raw = RandomNumberGenerator.GetBytes(32);
        return SecretPrefix + ToBase64Url(raw);
    }

    public static string GetDisplayPrefix(string? secret)
    {
        if (string.IsNullOrWhiteSpace(secret))
        {
            return string.Empty;
        }

        // The fixed prefix is 13 characters, so the display shows it plus the first 5 random
        // characters.
        return secret.Length <= 18 ? secret : secret[..18];
    }

    public static string HashSecret(string secret)
    {
        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(secret));
        return Convert.ToBase64String(bytes);
    }

    public static bool VerifySecret(string? secret, string? expectedHash)
    {
        if (string.IsNullOrWhiteSpace(secret) || string.IsNullOrWhiteSpace(expectedHash))
        {
            return false;
        }

        byte[] expected;
        try
        {
            expected = Convert.FromBase64String(expectedHash);
        }
        catch (FormatException)
        {
            return false;
        }

        var actual = SHA256.HashData(Encoding.UTF8.GetBytes(secret));
        // The comparison runs in constant time, and a stored hash of a different length yields
        // false.
        return CryptographicOperations.FixedTimeEquals(actual, expected);
    }

    internal static string NormalizeLabel(string? label)
    {
        label = label?.Trim();
        if (string.IsNullOrEmpty(label))
        {
            return "MCP API key";
        }

        // Null or whitespace-only labels get the default text; longer ones are cut to 160
        // characters.
        return label.Length <= 160 ? label : label[..160];
    }

    internal static DateTime NormalizeUtc(DateTime value)
    {
        // An Unspecified kind is taken as already UTC and only relabelled, not shifted.
        return value.Kind switch
        {
            DateTimeKind.Utc => value,
            DateTimeKind.Local => value.ToUniversalTime(),
            _ => DateTime.SpecifyKind(value, DateTimeKind.Utc)
        };
    }

    internal static DateTime? NormalizeUtc(DateTime? value)
    {
        return value.HasValue ? NormalizeUtc(value.Value) : null;
    }

    private static string ToBase64Url(byte[] bytes)
    {
        // 32 bytes encode to 44 base64 characters ending in one '=' pad; trimming it leaves 43
        // URL-safe characters.
        return Convert.ToBase64String(bytes)
            .TrimEnd('=')
            .Replace('+', '-')
            .Replace('/', '_');
    }
}
