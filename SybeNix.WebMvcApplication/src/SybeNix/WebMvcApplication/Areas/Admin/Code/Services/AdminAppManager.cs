using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.Services;

/// <summary>
/// The shared services handed around as the app manager by the admin controllers and the
/// scheduled jobs; it holds references only.
/// </summary>
public sealed class AdminAppManager(
    IHttpContextAccessor httpContextAccessor,
    IAppSettings settings,
    IAdminAppRepositories repositories,
    IAppEnvironment environment,
    ILogger logger,
    IMemoryCaching memoryCaching) : IAppManager
{
    public IHttpContextAccessor HttpContextAccessor { get; } = httpContextAccessor;
    public IAppSettings Settings { get; } = settings;
    public IAdminAppRepositories Repositories { get; } = repositories;
    public IAppEnvironment Environment { get; } = environment;
    public ILogger Logger { get; } = logger;
    public IMemoryCaching MemoryCaching { get; } = memoryCaching;
}

/// <summary>
/// Has no members, so it only satisfies the repositories dependency of the admin services.
/// </summary>
public interface IAdminAppRepositories;

public sealed class AdminAppRepositories : IAdminAppRepositories;
