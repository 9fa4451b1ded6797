using Microsoft.AspNetCore.Http;

namespace SybeNix.WebMvcApplication.Code.Http
{
	public static class HttpContextExtensions
	{
		public static string ReplaceTildeAbsolute(
			this HttpContext httpContext,
			string url)
		{
			// Null, blank and non-tilde URLs are returned unchanged.
			if (string.IsNullOrWhiteSpace(url) || !url.StartsWith("~"))
			{
				return url;
			}

			var appPath =
				$"{httpContext.Request.Scheme}://{httpContext.Request.Host}";

			var path = httpContext.Request.PathBase.Add(url.Substring(1));

			return $"{appPath}{path}";
		}
	}
}
