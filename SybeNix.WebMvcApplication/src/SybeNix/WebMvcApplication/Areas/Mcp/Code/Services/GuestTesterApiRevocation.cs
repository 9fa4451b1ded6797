using System;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    /// <summary>
    /// A revoked guest-tester invitation and the UTC time it was revoked.
    /// </summary>
    internal sealed record GuestTesterApiRevocation(Guid InvitationId, DateTime RevokedUtc)
    {
    }
}
