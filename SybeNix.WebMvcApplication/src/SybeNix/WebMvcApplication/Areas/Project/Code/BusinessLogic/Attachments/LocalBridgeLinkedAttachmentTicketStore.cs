/*
 * Issues and redeems one-time tokens for a pending attachment link, meaning a ticket that names
 * project, user ID, target kind and target ID. Issue stores the ticket in the memory cache under a
 * random token for 20 minutes, and TryConsume returns it once and removes it.
 */
using Microsoft.Extensions.Caching.Memory;
using System.Security.Cryptography;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed record LocalBridgeLinkedAttachmentTicket(
    Project Project,
    int UserId,
    string TargetKind,
    int TargetId);

public sealed class LocalBridgeLinkedAttachmentTicketStore
{
    private static readonly TimeSpan TicketLifetime = TimeSpan.FromMinutes(20);
    private const string CacheKeyPrefix = "local-bridge-linked-attachment-ticket:";
    private readonly IMemoryCache cache;
    private readonly object _gate;

    public LocalBridgeLinkedAttachmentTicketStore(IMemoryCache cache)
    {
        this.cache = cache;
        this._gate = new object();
    }

    public string Issue(LocalBridgeLinkedAttachmentTicket ticket)
    {
        // 32 random bytes encode to 44 Base64 characters with one '=' of padding. Trimming that
        // and swapping '+' and '/' for '-' and '_' gives a 43-character URL-safe token, which
        // TryConsume's shape check relies on.
        string token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32))
            .TrimEnd('=')
            .Replace('+', '-')
            .Replace('/', '_');

        lock (this._gate)
        {
            cache.Set(CacheKeyPrefix + token, ticket, TicketLifetime);
        }

        return token;
    }

    public bool TryConsume(string token, out LocalBridgeLinkedAttachmentTicket? ticket)
    {
        ticket = null;
        // Rejects anything Issue could not have produced before the cache is touched.
        if (token == null || token.Length != 43 || token.Any(character
                => !char.IsAsciiLetterOrDigit(character) && character != '-' && character != '_'))
        {
            return false;
        }

        // Lookup and removal sit under one lock, so among callers of this instance only one can
        // redeem a given token.
        lock (this._gate)
        {
            string key = CacheKeyPrefix + token;
            if (!cache.TryGetValue(key, out ticket) || ticket == null) return false;
            cache.Remove(key);
        }

        return true;
    }
}
