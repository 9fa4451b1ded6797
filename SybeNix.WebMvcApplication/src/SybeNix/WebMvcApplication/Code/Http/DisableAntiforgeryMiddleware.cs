/*
 * Middleware that sets the HttpContext item "__IgnoreAntiforgeryValidation" to true on every
 * request and then passes the request on unchanged.
 */
using static Ralvenor.VoyagerLibrary.Core.Logging.LogCentral;

namespace SybeNix.WebMvcApplication.Code.Http
{
	public sealed class DisableAntiforgeryMiddleware
	{
		private RequestDelegate _nextMiddleware;

		public DisableAntiforgeryMiddleware(RequestDelegate next)
		{
			_nextMiddleware = next;
		}

		public async Task Invoke(HttpContext context)
		{
			context.Items["__IgnoreAntiforgeryValidation"] = true;
			await _nextMiddleware(context);
		}
	}
}
