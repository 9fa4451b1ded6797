/*
 * Serves the Hangfire dashboard as a read-only admin page under /admin/schedules/hangfire.
 * Dispatch rejects demo mode, methods other than GET and HEAD, and missing storage. It then moves
 * the prefix from Path into PathBase for the duration of the call, so Hangfire's middleware
 * matches only the remainder. Access is checked by the endpoint's admin policy and again inside
 * the dashboard by ServerAdminFilter.
 */
using Hangfire;
using Hangfire.Dashboard;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;

namespace SybeNix.WebMvcApplication.Code.Scheduling {
	static class ScheduledJobDashboard {
		static readonly PathString Prefix = new("/admin/schedules/hangfire");
		internal static void MapScheduledJobDashboard(this WebApplication app)
			=> app.Map(Prefix.Value + "/{**page}", Dispatch).RequireAuthorization("admin");
		static async Task Dispatch(HttpContext context) {
			if (context.RequestServices.GetRequiredService<DemoAiBudgetOptions>().Enabled) { context.Response.StatusCode = 404; return; }
			context.Response.Headers.CacheControl = "no-store";
			if (!HttpMethods.IsGet(context.Request.Method) && !HttpMethods.IsHead(context.Request.Method)) {
				context.Response.Headers.Allow = "GET, HEAD";
				context.Response.StatusCode = StatusCodes.Status405MethodNotAllowed;
				return;
			}
			var storage = context.RequestServices.GetRequiredService<ScheduledJobHostedService>().DashboardStorage;
			if (storage is null) { context.Response.StatusCode = StatusCodes.Status503ServiceUnavailable; return; }
			PathString originalPath = context.Request.Path, originalBase = context.Request.PathBase;
			// For /admin/schedules/hangfire/jobs/succeeded, matched is /admin/schedules/hangfire
			// and remaining is /jobs/succeeded.
			if (!originalPath.StartsWithSegments(Prefix, out var matched, out var remaining)) {
				context.Response.StatusCode = StatusCodes.Status404NotFound; return;
			}
			// The empty Authorization array leaves ServerAdminFilter as the only dashboard check.
			// IsReadOnlyFunc returning true hides the dashboard's actions.
			var options = new DashboardOptions {
				AppPath = originalBase.Add("/admin/schedules").Value,
				Authorization = Array.Empty<IDashboardAuthorizationFilter>(),
				AsyncAuthorization = [ new ServerAdminFilter() ], IsReadOnlyFunc = _ => true,
				DisplayStorageConnectionString = false
			};
			// The finally block restores both paths even if the middleware throws, so later
			// pipeline stages see the original request.
			try {
				context.Request.PathBase = originalBase.Add(matched);
				context.Request.Path = remaining;
				var middleware = new AspNetCoreDashboardMiddleware(_ => Task.CompletedTask, storage, options,
					DashboardRoutes.Routes, true);
				await middleware.Invoke(context);
			}
			finally { context.Request.PathBase = originalBase; context.Request.Path = originalPath; }
		}
		sealed class ServerAdminFilter : IDashboardAsyncAuthorizationFilter {
			/// <summary>
			/// Authenticates explicitly with AdminScheme and evaluates the admin policy against
			/// that principal. A failed authentication or a null principal denies access.
			/// </summary>
			public async Task<bool> AuthorizeAsync(DashboardContext dashboard) {
				System.Security.Claims.ClaimsPrincipal? claims = null;
				var http = ((AspNetCoreDashboardContext)dashboard).HttpContext;
				var auth = await http.AuthenticateAsync("AdminScheme");
				return auth.Succeeded && (claims = auth.Principal) is not null
					&& (await http.RequestServices.GetRequiredService<IAuthorizationService>()
						.AuthorizeAsync(claims, "admin")).Succeeded;
			}
		}
	}
}
