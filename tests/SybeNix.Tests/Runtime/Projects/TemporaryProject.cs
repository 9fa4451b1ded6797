using SybeNix.Scheduler.Code.AppHost;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Tests.Runtime.Projects;

/// <summary>
/// A new project for one test, made as ProjectCreationTests makes one: the blank stationary project
/// copied into a temporary folder, given its own ID, upgraded and opened; its administrator acts.
/// </summary>
sealed class TemporaryProject : IDisposable
{
    static readonly ServerSchedulerHost host = SchedulerHost.Create();

    public readonly DirectoryInfo Root = Directory.CreateTempSubdirectory("project-");
    public readonly Cancelable Cancelable = new(_ => CancelMode.DoNotCancel);
    readonly List<Project> opened = [];

    public TemporaryProject()
    {
        var folder = new DirectoryInfo(Path.Combine(Root.FullName, "Project"));
        SybeNixFileHelper.CopyFolderTree(host.StationaryNewBlankFolder.FullName, folder.FullName);
        folder.Refresh();
        new ProjectHelper().AdjustConfigurationFileName(folder);
        var created = Load(folder, ProjectLoadMode.Quick);
        created.ResetUniqueID();
        created.Store(null);
        created.Settings.Store();
        using (var converter = new ProjectUpgradeConverter(created, null, false))
            converter.UpgradeDatabase();
        Project = Load(folder);
        User = Project.UserManager.GetAllUsers(DataCacheUsage.BypassCache).First();
        // Stored once, as a sign-in stores it, so the blank project's administrator gets its UniqueID.
        User.Store();
    }

    public RuntimeAppBaseHost Host => host;
    public Project Project { get; }
    public User User { get; }

    public Project Load(DirectoryInfo folder, ProjectLoadMode mode = ProjectLoadMode.Normal)
    {
        var project = new Project(new ProjectCreationInformation { Context = ProjectContext.Create(host) });
        project.Load(folder, mode);
        opened.Add(project);
        return project;
    }

    public void Dispose()
    {
        foreach (var project in opened) project.Close(null, false);
        Root.Delete(true);
    }
}
