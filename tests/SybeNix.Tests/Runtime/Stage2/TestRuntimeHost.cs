using System.Runtime.CompilerServices;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.PlugInConnector.Common;

namespace SybeNix.Tests.Runtime.Stage2;

/// <summary>
/// A minimal host until a program's host is built: the 005 part folder is its installation root,
/// so the stationary folders are 005's Packaging/Stationary.
/// </summary>
sealed class TestRuntimeHost() : RuntimeAppBaseHost(null)
{
    public Project? Project { get; set; }
    public override bool WantParseCommandLine => false;
    public override LinkToDBObjectGenerator LinkToDBObjectGenerator => null!;
    public override IPersistentPairStorage GlobalPersistentStorage => null!;
    public override IPersistentPairStorage UserPersistentStorage => null!;
    public override BugTrackerModuleBase BugTrackerModule => null!;
    public override Project CurrentProject => Project!;
    public override User CurrentUser => null!;
    public override IPlugInHost PlugInHost { get; set; } = null!;
    public override RuntimeAppBaseHostOptions Options => null!;
    public override DataCacheManager CacheManager => null!;
    public override IntPtr MainFormHandle => IntPtr.Zero;
    public override IInlineImageUrlConverter InlineImageUrlConverter => null!;

    public override DirectoryInfo GetRootInstallationFolder() => new(Path.Combine(repositoryFolder(), "005_SybeNixRuntimeCode"));

    static string repositoryFolder([CallerFilePath] string path = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path)!, "../../../.."));
}
