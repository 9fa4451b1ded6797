/*
 * Abstract base for MVC controllers that takes the shared services through its constructor and
 * exposes them as read-only properties, with CORS enabled under the "AllowAll" policy. It also
 * provides the anonymous id from the injected feature and an AJAX check. Its
 * DoCallExceptionWrapped helpers run an action body, log any exception to both the ILogger and
 * LogCentral's Current, and rethrow it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using System;
using Ralvenor.VoyagerLibrary.Core.Logging;
using static Ralvenor.VoyagerLibrary.Core.Logging.LogCentral;

namespace SybeNix.WebMvcApplication.Code.Http
{
	[EnableCors("AllowAll")]
	public abstract class MvcBaseController : Controller
	{
		protected MvcBaseController(
			IAppEnvironment environment,
			IAppSettings settings,
			IAuthorizationService authorizationService,
			ILogger logger,
			IToastNotification toastNotification,
			IViewRenderService viewRenderer,
			IWebHostEnvironment webHostEnvironment,
			IMemoryCaching memoryCaching,
			AnonymousId.IAnonymousIdFeature anonymousIdFeature)
		{
			Environment = environment;
			AppSettings = settings;
			AuthorizationService = authorizationService;
			Logger = logger;
			ToastNotification = toastNotification;
			ViewRenderer = viewRenderer;
			WebHostEnvironment = webHostEnvironment;
			MemoryCaching = memoryCaching;
			AnonymousIdFeature = anonymousIdFeature;
		}

		public IAppEnvironment Environment { get; }
		public IAppSettings AppSettings { get; }
		public IAuthorizationService AuthorizationService { get; }
		public ILogger Logger { get; }
		public IToastNotification ToastNotification { get; }
		public IViewRenderService ViewRenderer { get; }
		public IWebHostEnvironment WebHostEnvironment { get; }
		public IMemoryCaching MemoryCaching { get; }
		public AnonymousId.IAnonymousIdFeature AnonymousIdFeature { get; }

		protected string? AnonymousId
		{
			get { return AnonymousIdFeature.AnonymousId; }
		}

		protected bool IsAjaxRequest
		{
			// This is true only when the X-Requested-With header equals XMLHttpRequest exactly.
			// Requests that omit the header count as non-AJAX.
			get { return HttpContext.Request.Headers.XRequestedWith == "XMLHttpRequest"; }
		}

		protected async Task<T> DoCallExceptionWrapped<T>(Func<Task<T>> func)
			where T : IActionResult
		{
			try
			{
				var r = await func();
				return r;
			}
			catch (Exception exc)
			{
				Logger.LogError(exc, exc.Message);
				Current.Error(exc, exc.Message);
				// A bare throw keeps the original stack trace, so callers and error middleware see
				// the same exception after it has been logged.
				throw;
			}
		}

		protected T DoCallExceptionWrapped<T>(Func<T> func)
			where T : IActionResult
		{
			try
			{
				var r = func();
				return r;
			}
			catch (Exception exc)
			{
				Logger.LogError(exc, exc.Message);
				Current.Error(exc, exc.Message);
				throw;
			}
		}
	}
}
