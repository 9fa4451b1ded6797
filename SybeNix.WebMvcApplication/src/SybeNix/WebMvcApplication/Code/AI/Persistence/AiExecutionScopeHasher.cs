/*
 * Reduces a request's caller kind, user reference and project reference to a SHA-256 hex string,
 * giving an owner scope marker that holds no raw references.
 */
using RuntimeWebMain.AI;

using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    /// <summary>
    /// Creates a stable, non-reversible scope marker for owner-bound attachment cleanup.
    /// </summary>
    internal static class AiExecutionScopeHasher
    {
        public static string Create(AiRequestContext context)
        {
            ArgumentNullException.ThrowIfNull(context);
            // Fields are trimmed, nulls become empty and the caller kind is formatted invariantly,
            // then joined by newlines; e.g. kind 1, user " u ", null project gives "1\nu\n".
            string canonicalScope = string.Join(
                '\n',
                ((int)context.CallerKind).ToString(CultureInfo.InvariantCulture),
                context.UserReference?.Trim() ?? string.Empty,
                context.ProjectReference?.Trim() ?? string.Empty);

            // Uppercase hex of the 32-byte hash, so always 64 characters.
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(canonicalScope)));
        }
    }
}
