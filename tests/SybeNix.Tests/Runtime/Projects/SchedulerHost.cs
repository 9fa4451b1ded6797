using System.Runtime.CompilerServices;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.Scheduler.Code.AppHost;

namespace SybeNix.Tests.Runtime.Projects;

/// <summary>
/// The scheduler's own host, made as its Main makes it; the packaging folder (the stationary templates)
/// is SybeNix.Runtime's, as the web server's settings point it.
/// </summary>
static class SchedulerHost
{
    public static ServerSchedulerHost Create()
    {
        FlexibleConfigurationManager.AppSettings.All["alternativePackagingFolderPath"] = Path.Combine(repositoryFolder(), "SybeNix.Runtime", "Packaging");
        return (ServerSchedulerHost)Activator.CreateInstance(typeof(ServerSchedulerHost), nonPublic: true)!;
    }

    static string repositoryFolder([CallerFilePath] string path = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path)!, "../../../.."));
}
