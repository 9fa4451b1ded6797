/*
 * Bundles the services that client controllers hand over as an IAppManager. The constructor stores
 * each dependency once and exposes it through a get-only property, with no further logic.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.Services;

public sealed class ClientAppManager: IAppManager
{
    public ClientAppManager(
        IHttpContextAccessor httpContextAccessor,
        IAppSettings settings,
        IClientAppRepositories repositories,
        IAppEnvironment environment,
        ILogger logger,
        IMemoryCaching memoryCaching
    )
    {
        HttpContextAccessor = httpContextAccessor;
        MemoryCaching = memoryCaching;
        Repositories = repositories;
        Environment = environment;
        Logger = logger;
        Settings = settings;
    }

    /// <summary>
    /// Holds the accessor rather than a captured HttpContext, so callers read the current context
    /// when they use it.
    /// </summary>
    public IHttpContextAccessor HttpContextAccessor { get; }

    public IMemoryCaching MemoryCaching { get; }

    public IClientAppRepositories Repositories { get; }

    public IAppEnvironment Environment { get; }

    public ILogger Logger { get; }

    public IAppSettings Settings { get; }
}
