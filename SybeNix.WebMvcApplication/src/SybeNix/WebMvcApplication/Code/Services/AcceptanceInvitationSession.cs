/*
 * Keeps a guest's invitation secret in an encrypted HttpOnly cookie that is bound to one project
 * and invitation path. Write accepts only HTTPS or local loopback traffic, caps the lifetime at
 * eight hours and stores a protected JSON Ticket. Read reverses this and returns the ticket only
 * if it decrypts, names the requested project and invitation, and has not expired. The two
 * subclasses reuse this logic with their own cookie prefix, route and protector purpose.
 */
using System.Security.Cryptography;
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace SybeNix.WebMvcApplication.Code.Services;

// HttpOnly, path-scoped and encrypted by the platform Data Protection boundary.
public class AcceptanceInvitationSession
{
    /// <summary>
    /// The purpose string includes protectorKind, so a cookie written by one session kind cannot be
    /// unprotected by another.
    /// </summary>
    private readonly IDataProtector protector;
    private readonly ILogger logger;
    private readonly string cookiePrefix;
    private readonly string route;
    public AcceptanceInvitationSession(IDataProtectionProvider protection, ILogger<AcceptanceInvitationSession> logger) : this(protection, logger, "Acceptance", "acceptance", "AcceptanceInvitation") { }
    protected AcceptanceInvitationSession(IDataProtectionProvider protection, ILogger logger, string cookieKind, string route, string protectorKind)
    {
        this.logger = logger;
        this.route = route;
        cookiePrefix = "GARRAVIO." + cookieKind + ".";
        protector = protection.CreateProtector("SybeNix." + protectorKind + ".Guest.v1");
    }
    /// <summary>
    /// These return the name and path that Write uses with the acceptance prefix and route.
    /// </summary>
    public static string CookieName(Guid invitationId) => "GARRAVIO.Acceptance." + invitationId.ToString("N");
    public static string CookiePath(PathString pathBase, Guid projectId, Guid invitationId) => $"{pathBase}/acceptance/{projectId:D}/{invitationId:D}";

    /// <summary>
    /// Plain HTTP passes only when the client address is loopback and the Host is localhost or a
    /// loopback IP.
    /// </summary>
    public static bool IsSecureTransport(HttpRequest request) => request.IsHttps || (request.HttpContext.Connection.RemoteIpAddress is { } clientIp && IPAddress.IsLoopback(clientIp) && (request.Host.Host.Equals("localhost", StringComparison.OrdinalIgnoreCase) || (IPAddress.TryParse(request.Host.Host, out var hostIp) && IPAddress.IsLoopback(hostIp))));

    public void Write(HttpContext context, Guid projectId, Guid invitationId, string secret, DateTime invitationExpiry)
    {
        if (!IsSecureTransport(context.Request)) throw new InvalidOperationException("Secure guest transport required.");
        // The expiry is compared with UtcNow, so it is taken as UTC; an invitation ending in two
        // days still gets a cookie that lasts eight hours.
        var expiry = invitationExpiry < DateTime.UtcNow.AddHours(8) ? invitationExpiry : DateTime.UtcNow.AddHours(8);
        // Secure follows IsHttps, so on local HTTP the cookie is sent without the Secure flag.
        var ticket = new Ticket(projectId, invitationId, secret, expiry); context.Response.Cookies.Append(Name(invitationId), protector.Protect(JsonSerializer.Serialize(ticket)), new Microsoft.AspNetCore.Http.CookieOptions { HttpOnly = true, Secure = context.Request.IsHttps, SameSite = SameSiteMode.Strict, IsEssential = true, Path = $"{context.Request.PathBase}/{route}/{projectId:D}/{invitationId:D}", Expires = expiry });
    }
    private string Name(Guid id) => cookiePrefix + id.ToString("N");
    /// <summary>
    /// Returns null for a missing, undecryptable, malformed, mismatched or expired cookie; other
    /// exceptions propagate.
    /// </summary>
    public Ticket? Read(HttpContext context, Guid projectId, Guid invitationId)
    { var value = context.Request.Cookies[Name(invitationId)]; if (string.IsNullOrEmpty(value)) return null; try { var ticket = JsonSerializer.Deserialize<Ticket>(protector.Unprotect(value)); return ticket is not null && ticket.ProjectId == projectId && ticket.InvitationId == invitationId && ticket.ExpiresUtc > DateTime.UtcNow ? ticket : null; } catch (Exception ex) when (ex is CryptographicException or JsonException) { logger.LogWarning(ex, "Invalid guest session."); return null; } }
    public sealed record Ticket(Guid ProjectId, Guid InvitationId, string Secret, DateTime ExpiresUtc);
}
/// <summary>
/// Differs from the base only in cookie prefix, route and protector purpose.
/// </summary>
public sealed class StatusShareSession : AcceptanceInvitationSession { public StatusShareSession(IDataProtectionProvider protection, ILogger<StatusShareSession> logger) : base(protection, logger, "StatusShare", "shared-status", "StatusShare") { } }
public sealed class GuestTesterSession : AcceptanceInvitationSession { public GuestTesterSession(IDataProtectionProvider protection, ILogger<GuestTesterSession> logger) : base(protection, logger, "GuestTester", "guest-testing", "GuestTester") { } }
