/*
 * Middleware that wraps the rest of the pipeline. A 404 status left after the next component
 * returns is logged as a route-not-found warning. Any exception is logged to both the injected
 * ILogger and LogCentral's Current, then rethrown so outer handlers still see it.
 */
using Microsoft.Extensions.Logging;
using Ralvenor.VoyagerLibrary.Core.Logging;
using static Ralvenor.VoyagerLibrary.Core.Logging.LogCentral;

namespace SybeNix.WebMvcApplication.Code.Http
{
	public sealed class ErrorHandlingMiddleware
	{
		private RequestDelegate _next;
		private ILogger<ErrorHandlingMiddleware> _logger;

		public ErrorHandlingMiddleware(RequestDelegate next, ILogger<ErrorHandlingMiddleware> logger)
		{
			_next = next;
			_logger = logger;
		}

		public async Task InvokeAsync(HttpContext context)
		{
			try
			{
				await _next(context);

				if (context.Response.StatusCode == 404)
				{
					_logger.LogWarning($"Route not found: '{context.Request.Path}'.");
					Current.Warn($"Route not found: '{context.Request.Path}'.");
				}
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, "Unhandled Exception.");
				Current.Error(ex, "Unhandled Exception.");
				throw;
			}
		}
	}
}
