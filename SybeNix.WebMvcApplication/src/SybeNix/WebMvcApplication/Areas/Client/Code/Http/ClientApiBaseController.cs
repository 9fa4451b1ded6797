/*
 * Serves as the shared base for client-area API controllers. Its constructor takes the injected
 * services and exposes them as read-only properties. It also builds a ClientAppManager from a
 * subset of them, available as Am. Derived actions pass their bodies to DoCallExceptionWrapped,
 * which logs any exception to both the injected ILogger and LogCentral and then rethrows it
 * unchanged, so handling further up the pipeline still sees the original exception.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Areas.Client.Code.Services;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.Http;

[ApiController]
public abstract class ClientApiBaseController : ControllerBase
{
    protected ClientApiBaseController(
        IHttpContextAccessor httpContextAccessor,
        IAppEnvironment environment,
        IAppSettings settings,
        IClientAppRepositories repositories,
        IAuthorizationService authorizationService,
        ILogger logger,
        IToastNotification toastNotification,
        IViewRenderService viewRenderer,
        IWebHostEnvironment webHostEnvironment,
        IMemoryCaching memoryCaching,
        IAnonymousIdFeature anonymousIdFeature
    )
    {
        // A new manager is built for each controller instance from the settings, repositories,
        // environment, logger and cache passed here. The authorization, toast, view and
        // anonymous-id services are not given to it.
        Am = new ClientAppManager(
            httpContextAccessor,
            settings,
            repositories,
            environment,
            logger,
            memoryCaching
        );

        Environment = environment;
        AppSettings = settings;
        Repositories = repositories;
        AuthorizationService = authorizationService;
        Logger = logger;
        ToastNotification = toastNotification;
        ViewRenderer = viewRenderer;
        WebHostEnvironment = webHostEnvironment;
        AnonymousIdFeature = anonymousIdFeature;
    }

    public IAppManager Am { get; }
    public IAppEnvironment Environment { get; }
    public IAppSettings AppSettings { get; }
    public IClientAppRepositories Repositories { get; }
    public IAuthorizationService AuthorizationService { get; }
    public ILogger Logger { get; }
    public IToastNotification ToastNotification { get; }
    public IViewRenderService ViewRenderer { get; }
    public IWebHostEnvironment WebHostEnvironment { get; }
    public IAnonymousIdFeature AnonymousIdFeature { get; }

    /// <summary>
    /// Reads the value from the anonymous-id feature on every access; nothing is cached here.
    /// </summary>
    protected string AnonymousId => AnonymousIdFeature.AnonymousId;

    protected async Task<T> DoCallExceptionWrapped<T>(Func<Task<T>> func) where T : IActionResult
    {
        try
        {
            T result = await func().ConfigureAwait(false);
            return result;
        }
        catch (Exception ex)
        {
            // Logs to both sinks before rethrowing, so the exception is recorded even if a filter
            // or middleware later turns it into a response.
            Logger.LogError(ex, ex.Message);
            LogCentral.Current.Error(ex, ex.Message);

            // The bare throw keeps the original stack trace. The wrapper only adds logging and
            // does not turn the exception into a result.
            throw;
        }
    }

    protected T DoCallExceptionWrapped<T>(Func<T> func) where T : IActionResult
    {
        try
        {
            return func();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, ex.Message);
            LogCentral.Current.Error(ex, ex.Message);

            throw;
        }
    }
}
