/*
 * Uses the same one-time token scheme as the attachment ticket store, but for file tickets, and
 * each token lives only one minute. Issue caches the ticket under a random 43-character URL-safe
 * token. TryConsume checks the token's shape, then returns and removes the ticket under the lock
 * so that it is redeemed once.
 */
using Microsoft.Extensions.Caching.Memory;
using System.Security.Cryptography;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;

public sealed class LocalBridgeLinkedFileTicketStore
{
    private static readonly TimeSpan TicketLifetime = TimeSpan.FromMinutes(1);
    /// <summary>
    /// A separate key prefix keeps these tokens apart from attachment tickets in a shared cache, so
    /// a token from one store cannot be redeemed by the other.
    /// </summary>
    private const string CacheKeyPrefix = "local-bridge-linked-file-ticket:";
    private readonly IMemoryCache cache;
    private readonly object _gate;

    public LocalBridgeLinkedFileTicketStore(IMemoryCache cache)
    {
        this.cache = cache;
        this._gate = new object();
    }

    public string Issue(LocalBridgeLinkedFileTicket ticket)
    {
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

    public bool TryConsume(string token, out LocalBridgeLinkedFileTicket? ticket)
    {
        ticket = null;
        if (token == null || token.Length != 43 || token.Any(character
                => !char.IsAsciiLetterOrDigit(character) && character != '-' && character != '_'))
        {
            return false;
        }

        lock (this._gate)
        {
            string key = CacheKeyPrefix + token;
            // Expired or already redeemed tokens give false with ticket null.
            if (!cache.TryGetValue(key, out ticket) || ticket == null) return false;
            cache.Remove(key);
        }

        return true;
    }
}
