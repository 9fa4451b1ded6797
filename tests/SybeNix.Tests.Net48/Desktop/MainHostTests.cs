extern alias desktop;

using System.IO;
using System.Runtime.CompilerServices;
using desktop::SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Helper;
using SybeNix.RuntimeBase.Code.Config;
using Xunit;

namespace SybeNix.Tests.Net48.Desktop;

/// <summary>
/// The desktop client's host, started as Program.Main starts it, opens a project: a copy of the example project
/// (test units with their test cases), as the client opens a project folder.
/// </summary>
[Collection("Desktop host")]
public class MainHostTests
{
    [Fact]
    public void HostStartsAndOpensTheProject()
    {
        var root = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "desktop-" + Guid.NewGuid().ToString("N")));
        var settings = FlexibleConfigurationManager.AppSettings.All;
        settings["alternativePackagingFolderPath"] = Path.Combine(repositoryFolder(), "005_SybeNixRuntimeCode", "Packaging");
        settings["alternativeCurrentUserStorageBaseFolderPath"] = Path.Combine(root.FullName, "Settings");
        var host = new MainHost(new string[0]);
        try
        {
            host.InitializeInstance();
            Assert.Same(host, MainHost.Current);

            var projectFolder = new DirectoryInfo(Path.Combine(root.FullName, "Project"));
            SybeNixFileHelper.CopyFolderTree(host.StationaryNewFolder.FullName, projectFolder.FullName);
            projectFolder.Refresh();
            new ProjectHelper().AdjustConfigurationFileName(projectFolder);

            host.CurrentProject.Load(projectFolder);

            Assert.True(host.CurrentProject.IsLoaded);
            var testUnits = host.CurrentProject.TestUnitManager.GetRootTestUnits();
            Assert.NotEmpty(testUnits);
            Assert.All(testUnits, unit => Assert.NotEmpty(unit.ChildTestCases));
        }
        finally
        {
            host.CurrentProject?.Close(null, true);
            host.ExitInstance();
            settings.Remove("alternativePackagingFolderPath");
            settings.Remove("alternativeCurrentUserStorageBaseFolderPath");
            try { root.Delete(true); } catch (IOException) { }
        }
    }

    private static string repositoryFolder([CallerFilePath] string path = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path)!, "../../.."));
}
