using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using SybeNix.WebLoginProtection;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Recovery;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.Authorization;

/// <summary>
/// Re-authentication via login password for sensitive admin action groups.
/// Uses the dedicated <c>admin</c>/<c>administrator</c> throttle bucket so the shared login flow
/// can observe (and must share) repeated mistyped passwords.
/// </summary>
internal static class AdminPasswordReauthentication
{
	/// <summary>
	/// Validates the current login password against the authenticated admin session.
	/// Returns <c>null</c> on success, or a user-facing error message; throttled requests send
	/// their own 429 response and also return a non-null marker string.
	/// </summary>
	internal static string? Check(HttpContext context, string? password)
	{
		// The throttle service comes from request services, so this helper works only inside a
		// request with the DI container set up.
		LoginProtectionService loginProtection = context.RequestServices.GetRequiredService<LoginProtectionService>();
		// Connections without a remote address all share the "unknown" key, so they throttle
		// together.
		string remote = context.Connection.RemoteIpAddress?.ToString() ?? "unknown";

		using LoginAttempt attempt = loginProtection.Begin("admin", "administrator", remote);

		// A throttled attempt stops here, before any password hash is computed or looked up.
		if (!attempt.IsAllowed)
		{
			return WebLoginProtectionIntegration.Reject(context.Response, attempt);
		}

		// Blank or whitespace-only input fails without a store lookup; other input is trimmed
		// before hashing.
		bool ok = !string.IsNullOrWhiteSpace(password)
		           && new AdminRecoveryStore().GetSessionStamp(password) != null;

		// The attempt is always completed, so a failure counts against the throttle; success needs
		// both the throttle and the lookup to agree.
		return attempt.Complete(ok) && ok ? null : AdminRes.WrongPassword;
	}
}
