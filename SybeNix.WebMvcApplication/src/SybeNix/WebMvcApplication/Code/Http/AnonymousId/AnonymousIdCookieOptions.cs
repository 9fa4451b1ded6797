/*
 * Settings for the anonymous-id cookie: its name, whether expiry slides, and a lifetime that
 * defaults to 86400 seconds.
 */
namespace SybeNix.WebMvcApplication.Code.Http.AnonymousId
{
	public sealed class AnonymousIdCookieOptions
	{
		public const string DefaultCookieName = $"__Secure-ZTMANONYMOUS";

		public string CookieName { get; set; } = DefaultCookieName;

		public bool SlidingExpiration { get; set; } = true;
		public int TimeoutInSeconds { get; set; } = 24 * 3600; // 24 hours
	}
}
