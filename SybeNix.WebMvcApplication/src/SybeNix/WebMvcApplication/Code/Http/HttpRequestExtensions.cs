using Microsoft.AspNetCore.Http;

namespace SybeNix.WebMvcApplication.Code.Http
{
	public static class HttpRequestExtensions
	{
		public static Uri? GetRawUrl(
			this HttpRequest request)
		{
			var httpContext = request.HttpContext;

			var requestFeature =
				httpContext.Features.Get<Microsoft.AspNetCore.Http.Features.IHttpRequestFeature>();

			var target =
				requestFeature?.RawTarget;

			// A raw target may be relative, so relative and absolute forms are both accepted; null
			// comes back when the request feature is missing.
			return
				target == null ?
					null
					:
					new Uri(target, UriKind.RelativeOrAbsolute);
		}

		/// <summary>
		/// Returns true only when the referer host equals the request host, ignoring case; the
		/// scheme and port are never compared.
		/// </summary>
		public static bool IsRefererSameAsMe(
			this HttpRequest request)
		{
			var referer = request.Headers["Referer"].ToString();

			if (string.IsNullOrEmpty(referer))
			{
				referer = request.Headers["X-Forwarded-Referer"].ToString();
			}

			//If there is no referer no point in proceeding, but you might decide to allow this if that is the behaviour you require
			if (string.IsNullOrEmpty(referer))
			{
				return false;
			}

			var host = request.Headers["Host"].ToString();

			if (string.IsNullOrEmpty(host))
			{
				host = request.Headers["X-Forwarded-Host"].ToString();
			}

			//Check the Uri.
			if (Uri.TryCreate("http://" + host, UriKind.Absolute, out var hostUri) &&
				Uri.TryCreate(referer, UriKind.Absolute, out var refererUri))
			{
				if (string.Equals(refererUri.Host, hostUri.Host, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
				else
				{
					//This is a CSRF attempt
					return false;
				}
			}
			else
			{
				return false;
			}
		}
	}
}
