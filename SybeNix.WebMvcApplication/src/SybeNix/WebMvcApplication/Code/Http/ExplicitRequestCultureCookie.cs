/*
 * Turns explicit culture and ui-culture query parameters into ASP.NET Core's request-culture
 * cookie. TryPersist reads the query through TryGetRequestCulture and writes the cookie with Save
 * only when both parameters name supported cultures. Otherwise it returns false and leaves the
 * response alone.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using System.Globalization;

namespace SybeNix.WebMvcApplication.Code.Http
{
	public static class ExplicitRequestCultureCookie
	{
		private const string CultureQueryParameterName = "culture";
		private const string UiCultureQueryParameterName = "ui-culture";

		public static bool TryPersist(
			HttpContext context,
			IReadOnlyCollection<CultureInfo> supportedCultures)
		{
			if (!TryGetRequestCulture(context.Request.Query, supportedCultures, out var requestCulture))
			{
				return false;
			}

			Save(context, requestCulture);
			return true;
		}

		public static void Save(HttpContext context, RequestCulture requestCulture)
		{
			// The cookie lasts 365 days, is HttpOnly and SameSite Lax, and is marked Secure only
			// when the current request came over HTTPS.
			context.Response.Cookies.Append(
				 CookieRequestCultureProvider.DefaultCookieName,
				 CookieRequestCultureProvider.MakeCookieValue(requestCulture),
				 new CookieOptions
				 {
					 HttpOnly = true,
					 IsEssential = true,
					 MaxAge = TimeSpan.FromDays(365),
					 Path = "/",
					 SameSite = SameSiteMode.Lax,
					 Secure = context.Request.IsHttps
				 });
		}

		public static bool TryGetRequestCulture(
			IQueryCollection query,
			IReadOnlyCollection<CultureInfo> supportedCultures,
			out RequestCulture requestCulture)
		{
			// This is set before any check, so the out value is defined even when false is
			// returned.
			requestCulture = new RequestCulture(CultureInfo.InvariantCulture);

			// Both parameters must be present, and each must match a supported culture name,
			// ignoring case. For example, culture=de-DE&ui-culture=en-US gives
			// RequestCulture(de-DE, en-US) when both are supported.
			if (!tryGetSingleValue(query, CultureQueryParameterName, out var cultureName) ||
				!tryGetSingleValue(query, UiCultureQueryParameterName, out var uiCultureName) ||
				!tryGetSupportedCulture(cultureName, supportedCultures, out var culture) ||
				!tryGetSupportedCulture(uiCultureName, supportedCultures, out var uiCulture))
			{
				return false;
			}

			requestCulture = new RequestCulture(culture, uiCulture);
			return true;
		}

		private static bool tryGetSingleValue(
			IQueryCollection query,
			string key,
			out string value)
		{
			value = string.Empty;

			// A key repeated in the query, such as culture=a&culture=b, counts as missing. A blank
			// or whitespace-only value also fails after trimming.
			if (!query.TryGetValue(key, out var values) || values.Count != 1)
			{
				return false;
			}

			value = values[0]?.Trim() ?? string.Empty;
			return value.Length > 0;
		}

		private static bool tryGetSupportedCulture(
			string cultureName,
			IReadOnlyCollection<CultureInfo> supportedCultures,
			out CultureInfo culture)
		{
			culture = supportedCultures.FirstOrDefault(candidate => string.Equals(
				candidate.Name,
				cultureName,
				StringComparison.OrdinalIgnoreCase));

			return culture != null;
		}
	}
}
