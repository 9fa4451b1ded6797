/*
 * Base class for API controllers that holds the injected services as read-only properties, set
 * once in the constructor. Derived actions can read the anonymous ID and detect AJAX requests
 * through protected helpers. They can also run their bodies through the exception wrappers, which
 * log any exception to both the injected logger and the central log and then rethrow it unchanged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;

namespace SybeNix.WebMvcApplication.Code.Http;

/// <summary>
/// API base controller.
/// </summary>
[EnableCors("AllowAll")]
public abstract class ApiBaseController : ControllerBase
{
    protected ApiBaseController(
        IAppEnvironment environment,
        IAppSettings settings,
        IAuthorizationService authorizationService,
        ILogger logger,
        IToastNotification toastNotification,
        IViewRenderService viewRenderer,
        IWebHostEnvironment webHostEnvironment,
        IMemoryCaching memoryCaching,
        IAnonymousIdFeature anonymousIdFeature)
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

    public IAnonymousIdFeature AnonymousIdFeature { get; }

    /// <summary>
    /// Expression-bodied, so each access reads the feature again and picks up any value set on it
    /// later in the request.
    /// </summary>
    protected string AnonymousId => AnonymousIdFeature.AnonymousId;

    /// <summary>
    /// True only when the X-Requested-With header is exactly XMLHttpRequest; a missing header or a
    /// value in different casing gives false.
    /// </summary>
    protected bool IsAjaxRequest => HttpContext.Request.Headers.XRequestedWith == "XMLHttpRequest";

    /// <summary>
    /// Catches, logs and rethrows exceptions encountered in controller actions.
    /// </summary>
    protected async Task<T> DoCallExceptionWrapped<T>(Func<Task<T>> func)
        where T : IActionResult
    {
        try
        {
            // Awaiting inside the try lets a faulted task reach the catch block, as well as
            // exceptions the delegate throws before returning a task.
            var result = await func.Invoke();
            return result;
        }
        catch (Exception e)
        {
            Logger.LogError(e, e.Message);
            LogCentral.Current.Error(e, e.Message);
            // A bare throw keeps the original stack trace, so callers and middleware still see the
            // failure after it has been logged.
            throw;
        }
    }

    /// <summary>
    /// Catches, logs and rethrows exceptions encountered in controller actions.
    /// </summary>
    protected T DoCallExceptionWrapped<T>(Func<T> func)
        where T : IActionResult
    {
        try
        {
            return func.Invoke();
        }
        catch (Exception e)
        {
            Logger.LogError(e, e.Message);
            LogCentral.Current.Error(e, e.Message);
            throw;
        }
    }
}
