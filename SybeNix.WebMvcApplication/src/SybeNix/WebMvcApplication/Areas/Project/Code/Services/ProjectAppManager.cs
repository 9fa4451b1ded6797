using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.Services;

/// <summary>
/// The per-request services the project controllers and helpers hand around as the app manager;
/// it holds references only.
/// </summary>
public sealed class ProjectAppManager(
    IHttpContextAccessor httpContextAccessor,
    IAppSettings settings,
    IProjectAppRepositories repositories,
    IAppEnvironment environment,
    ILogger logger,
    IMemoryCaching memoryCaching) : IAppManager
{
    public IHttpContextAccessor HttpContextAccessor { get; } = httpContextAccessor;
    public IAppSettings Settings { get; } = settings;
    public IProjectAppRepositories Repositories { get; } = repositories;
    public IAppEnvironment Environment { get; } = environment;
    public ILogger Logger { get; } = logger;
    public IMemoryCaching MemoryCaching { get; } = memoryCaching;
}

/// <summary>
/// The repositories handed to the project services; none are needed yet.
/// </summary>
public interface IProjectAppRepositories;

public sealed class ProjectAppRepositories : IProjectAppRepositories;
