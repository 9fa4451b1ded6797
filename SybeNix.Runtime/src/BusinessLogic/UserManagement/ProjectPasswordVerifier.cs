/*
 * Creates and checks salted password verifiers with PBKDF2, SHA-256 and 600,000 iterations. A
 * verifier is the version-one prefix followed by Base64 of a 48-byte payload: a random 16-byte
 * salt, then the 32-byte derived hash. Verify reads the salt back, re-derives the hash from the
 * given password and compares it in constant time. Null, malformed or other-version strings make
 * Verify return false rather than throw.
 */
using System;
using System.Security.Cryptography;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement;

public static class ProjectPasswordVerifier
{
    #region Constants

    private const string Prefix = "$garravio-password$";
    private const string VersionOnePrefix = "$garravio-password$v1$";
    private const int Iterations = 600_000;
    private const int SaltSize = 16;
    private const int HashSize = 32;
    private const int PayloadSize = SaltSize + HashSize;
    /// <summary>
    /// 48 bytes encode to exactly 64 Base64 characters (48 / 3 * 4) with no padding, so a valid
    /// verifier is the prefix length plus 64.
    /// </summary>
    private const int EncodedPayloadLength = 64;

    #endregion

    #region Static Methods

    public static bool IsVerifier(string? stored)
    {
        // Only the shared prefix is checked, so any version passes here; IsSupportedVerifier
        // additionally demands the exact version-one layout.
        return stored?.StartsWith(Prefix, StringComparison.Ordinal) == true;
    }

    public static string Create(string normalizedPassword)
    {
        ArgumentNullException.ThrowIfNull(normalizedPassword);

        Span<byte> payload = stackalloc byte[PayloadSize];
        var salt = payload[..SaltSize];
        // The salt is the first 16 bytes of the payload and the hash is written into the remaining
        // 32, so the buffer is already in stored order before encoding.
        RandomNumberGenerator.Fill(salt);
        Derive(normalizedPassword, salt, payload[SaltSize..]);
        return VersionOnePrefix + Convert.ToBase64String(payload);
    }

    public static bool Verify(string? stored, string normalizedPassword)
    {
        ArgumentNullException.ThrowIfNull(normalizedPassword);

        Span<byte> expected = stackalloc byte[PayloadSize];
        if (!TryReadPayload(stored, expected))
            return false;

        Span<byte> actual = stackalloc byte[HashSize];
        Derive(normalizedPassword, expected[..SaltSize], actual);
        return CryptographicOperations.FixedTimeEquals(expected[SaltSize..], actual);
    }

    internal static bool IsSupportedVerifier(string? stored)
    {
        Span<byte> payload = stackalloc byte[PayloadSize];
        return TryReadPayload(stored!, payload);
    }

    #endregion

    #region Auxiliaries

    /// <summary>
    /// The length check guarantees exactly 64 characters reach the decoder, and requiring 48
    /// written bytes rejects padded or truncated payloads.
    /// </summary>
    private static bool TryReadPayload(string? stored, Span<byte> payload)
    {
        return stored != null
               && stored.Length == VersionOnePrefix.Length + EncodedPayloadLength
               && stored.StartsWith(VersionOnePrefix, StringComparison.Ordinal)
               && Convert.TryFromBase64Chars(
                   stored.AsSpan(VersionOnePrefix.Length),
                   payload,
                   out var bytesWritten)
               && bytesWritten == PayloadSize;
    }

    private static void Derive(
        string normalizedPassword,
        ReadOnlySpan<byte> salt,
        Span<byte> destination)
    {
        Rfc2898DeriveBytes.Pbkdf2(
            normalizedPassword.AsSpan(),
            salt,
            destination,
            Iterations,
            HashAlgorithmName.SHA256);
    }

    #endregion
}
