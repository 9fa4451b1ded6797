/*
 * Serves as the shared base for client-area MVC controllers. It keeps the API base's injected
 * read-only properties, its per-instance ClientAppManager and its logging-then-rethrow wrappers.
 * Unlike the API base, it derives from Controller, so views are available. It adds an AJAX check
 * and a non-generic wrapper overload, and applies the "AllowAll" CORS policy to every derived
 * controller.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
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

/// <summary>
/// EnableCors is inherited, so each derived controller uses the "AllowAll" policy without declaring
/// it again.
/// </summary>
[EnableCors("AllowAll")]
public abstract class ClientMvcBaseController : Controller
{
    protected ClientMvcBaseController(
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

    protected string AnonymousId => AnonymousIdFeature.AnonymousId;

    /// <summary>
    /// True only when the X-Requested-With header is exactly "XMLHttpRequest"; a missing header or
    /// any other value gives false. It reads HttpContext, so it only has meaning while a request is
    /// being handled.
    /// </summary>
    protected bool IsAjaxRequest => HttpContext.Request.Headers.XRequestedWith == "XMLHttpRequest";

    protected async Task<T> DoCallExceptionWrapped<T>(Func<Task<T>> func) where T : IActionResult
    {
        try
        {
            T result = await func().ConfigureAwait(false);
            return result;
        }
        catch (Exception ex)
        {
            // Both loggers record the exception before it is rethrown, so it is logged even when
            // something further up handles it.
            Logger.LogError(ex, ex.Message);
            LogCentral.Current.Error(ex, ex.Message);

            throw;
        }
    }

    // For actions whose branches return different kinds of results.
    protected IActionResult DoCallExceptionWrapped(Func<IActionResult> func) => DoCallExceptionWrapped<IActionResult>(func);

    /// <summary>
    /// A lambda that returns a View in one branch and a Json result in another has no single type
    /// to infer for T. The non-generic overload above fixes T as IActionResult and forwards here.
    /// </summary>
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
