/*
 * Issues random URL-safe tokens that map to an artifact ticket held in the memory cache. A token
 * can be consumed once: a successful TryConsume reads and removes the entry under the same lock,
 * so two callers cannot both get the ticket.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.Extensions.Caching.Memory;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExternalTools;

public sealed record LocalBridgeArtifactTicket(
    Runtime.Code.BusinessLogic.Projects.Project Project,
    int UserId,
    int TestRunId,
    int PlannedTestCaseVariantId,
    int ResultItemId,
    string ActionId);

/// <summary>
/// Provides short-lived, one-use grants for distinct artifact-attachment bridge
/// operations under which an external tool may request files.
/// </summary>
public sealed class LocalBridgeArtifactTicketStore(IMemoryCache cache)
{
    public string Issue(LocalBridgeArtifactTicket ticket)
    {
        // 32 random bytes make 44 Base64 characters ending in one '='. Trimming it and swapping
        // '+' and '/' gives the 43-character URL-safe token that TryConsume expects.
        string token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32))
            .TrimEnd('=')
            .Replace('+', '-')
            .Replace('/', '_');

        lock (_gate)
        {
            cache.Set(CacheKeyPrefix + token, ticket, TicketLifetime);
        }

        return token;
    }

    public bool TryConsume(string token, out LocalBridgeArtifactTicket ticket)
    {
        ticket = null;
        // Rejects anything not shaped like an issued token before the cache is touched.
        if (token is not { Length: 43 } || token.Any(character =>
                !char.IsAsciiLetterOrDigit(character) &&
                character is not ('-' or '_')))
        {
            return false;
        }

        lock (_gate)
        {
            string key = CacheKeyPrefix + token;
            if (!cache.TryGetValue(key, out ticket) ||
                ticket is null)
            {
                return false;
            }

            cache.Remove(key);
            return true;
        }
    }

    private const string CacheKeyPrefix = "local-bridge-artifact-ticket:";
    /// <summary>
    /// The expiry counts from issue, and tickets that are never consumed simply expire.
    /// </summary>
    private static readonly TimeSpan TicketLifetime = TimeSpan.FromMinutes(65);
    private readonly object _gate = new();
}
