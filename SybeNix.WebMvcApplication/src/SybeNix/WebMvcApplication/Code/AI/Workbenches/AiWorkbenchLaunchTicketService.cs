/*
 * Turns a workbench launch ticket into a signed and encrypted string that expires, and turns such
 * a string back into a ticket. Protect serializes the ticket to JSON with web defaults and wraps
 * it in a time-limited data protector with a ten-minute lifetime. Unprotect reverses both steps.
 * It returns null for blank, altered, expired or malformed input instead of throwing. Both
 * directions share one protector, so a ticket can only be read by a protector created with the
 * same purpose strings.
 */
using Microsoft.AspNetCore.DataProtection;
using System.Security.Cryptography;
using System.Text.Json;

namespace SybeNix.WebMvcApplication.Code.AI.Workbenches;

public interface IAiWorkbenchLaunchTicketService
{
    string Protect(AiWorkbenchLaunchTicket ticket);
    AiWorkbenchLaunchTicket? Unprotect(string protectedTicket);
}

public sealed class AiWorkbenchLaunchTicketService : IAiWorkbenchLaunchTicketService
{
    private static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(10);
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
    private readonly ITimeLimitedDataProtector m_protector;
    private readonly ILogger<AiWorkbenchLaunchTicketService> m_logger;

    public AiWorkbenchLaunchTicketService(IDataProtectionProvider provider,
        ILogger<AiWorkbenchLaunchTicketService> logger)
    {
        // The purpose strings isolate these payloads from other data protection uses. Changing
        // either string makes every ticket issued earlier unreadable.
        m_protector = provider.CreateProtector("SybeNix.AI.WorkbenchLaunch", "v1")
            .ToTimeLimitedDataProtector();
        m_logger = logger;
    }

    public string Protect(AiWorkbenchLaunchTicket ticket)
    {
        ArgumentNullException.ThrowIfNull(ticket);
        return m_protector.Protect(JsonSerializer.Serialize(ticket, JsonOptions), Lifetime);
    }

    public AiWorkbenchLaunchTicket? Unprotect(string protectedTicket)
    {
        if (string.IsNullOrWhiteSpace(protectedTicket)) return null;
        try
        {
            // The expiry time is discarded here because the time-limited protector already throws
            // a CryptographicException once the ten minutes have passed.
            var plain =
                m_protector.Unprotect(protectedTicket, out _);
            return JsonSerializer.Deserialize<AiWorkbenchLaunchTicket>(plain, JsonOptions);
        }
        catch (Exception exc) when
            (exc is CryptographicException or JsonException)
        {
            // Only cryptographic and JSON failures become a null result. Any other exception still
            // propagates to the caller.
            m_logger.LogInformation(exc, "An AI workbench launch ticket was invalid or expired.");
            return null;
        }
    }
}
