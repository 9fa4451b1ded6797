/*
 * Computes how many guest tester invitations are allowed, from the license and an optional
 * configured limit.
 */
using System;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.LicensingV05;

namespace SybeNix.WebMvcApplication.Code.GuestTesting;
internal static class GuestTesterInvitationLimit
{
	internal const string LicenseField = "GuestTesterLimit";
	private const int DefaultLimit = 10;
	/// <summary>
	/// Yields 0 without a license, with non-positive MaxUsers or with an expiry date before today;
	/// expiring today still counts. A license field that fails digits-only parsing gives 0, not the
	/// default. Configured 25 and licensed "12" give 12; with neither set the result is 10;
	/// negatives clamp to 0.
	/// </summary>
	internal static int Resolve(LicenseKeyContent? license, int? configuredLimit, DateTime today) { if (license == null || license.MaxUsers <= 0 || license.LicenseExpireDate.Date < today.Date) return 0; int? licenseLimit = null; if (license.AdditionalValues?.TryGetValue(LicenseField, out var raw) == true) licenseLimit = int.TryParse(raw, NumberStyles.None, CultureInfo.InvariantCulture, out var parsed) ? parsed : 0; return Math.Max(0, configuredLimit is int configured ? (licenseLimit is int licensed ? Math.Min(configured, licensed) : configured) : licenseLimit ?? DefaultLimit); }
}
