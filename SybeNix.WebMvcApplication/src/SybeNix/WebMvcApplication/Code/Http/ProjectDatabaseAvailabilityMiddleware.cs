/*
 * Middleware that turns VistaDB file-sharing conflicts raised further down the pipeline into a 503
 * page. InvokeAsync catches only exceptions that IsVistaSharingConflict accepts and logs a warning
 * with the method and path. If the response has not started, it clears the response and writes a
 * short static HTML page. Every other exception passes through untouched.
 */
using Microsoft.Extensions.Logging;
using System.Net;
using VistaDB.Diagnostic;
using Ralvenor.VoyagerLibrary.Core.Logging;
using static Ralvenor.VoyagerLibrary.Core.Logging.LogCentral;

namespace SybeNix.WebMvcApplication.Code.Http
{
	internal sealed class ProjectDatabaseAvailabilityMiddleware
	{
		private readonly RequestDelegate _nextMiddleware;
		private readonly ILogger<ProjectDatabaseAvailabilityMiddleware> _logger;

		public ProjectDatabaseAvailabilityMiddleware(
			RequestDelegate next,
			ILogger<ProjectDatabaseAvailabilityMiddleware> logger)
		{
			_nextMiddleware = next;
			_logger = logger;
		}

		public async Task InvokeAsync(HttpContext context)
		{
			try
			{
				await _nextMiddleware(context);
			}
			catch (Exception exc) when (IsVistaSharingConflict(exc))
			{
				Current.Warn(
					exc,
					$"Project database is temporarily unavailable for '{context.Request.Method} {context.Request.Path}'.");

				// Once the response has started, its status and body can no longer be replaced, so
				// the exception is rethrown instead.
				if (context.Response.HasStarted)
				{
					throw;
				}

				context.Response.Clear();
				context.Response.StatusCode = (int)HttpStatusCode.ServiceUnavailable;
				context.Response.ContentType = "text/html; charset=utf-8";

				await context.Response.WriteAsync("""
				<!DOCTYPE html>
				<html>
					<head>
						<meta charset="utf-8" />
						<meta name="viewport" content="width=device-width, initial-scale=1.0" />
						<meta http-equiv="Content-Security-Policy" content="default-src 'none'; style-src 'unsafe-inline'; base-uri 'none'; form-action 'none'; frame-ancestors 'none';" />
						<title>Database is busy</title>
					</head>
					<body>
						<h1>Database is busy</h1>
						<p>The current project database could not be opened because another process or another connection is still using it.</p>
						<p>Please wait a moment and try again.</p>
					</body>
				</html>
				""");
			}
		}

		private static bool IsVistaSharingConflict(Exception exception)
		{
			Exception? current = exception;

			// Finds the first VistaDBException in the InnerException chain, starting with the
			// exception itself.
			while (current is not null && current is not VistaDBException)
			{
				current = current.InnerException;
			}

			if (current is null)
			{
				return false;
			}

			for (var inner = current.InnerException; inner is not null; inner = inner.InnerException)
			{
				if (inner is IOException io)
				{
					// The low 16 bits of the HResult are compared with 32 and 33. For example,
					// 0x80070020 & 0xFFFF = 32.
					var code = io.HResult & 0xFFFF;
					if (code is 32 or 33)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
