/*
 * Sets alternativeProjectsFolderPath in the shared app settings and checks that a new
 * SchedulerHost uses it while the folder exists, else Projects under the user storage base.
 */
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.Tests.Runtime.Projects;
using Xunit;

namespace SybeNix.Tests.Runtime;

/// <summary>
/// The test changes process-wide settings, so it joins the Application settings collection, whose
/// tests xUnit runs one at a time.
/// </summary>
[Collection("Application settings")]
public class FolderStorageTests
{
    [Fact]
    public void A_configured_projects_folder_is_used_while_it_exists_else_the_default()
    {
        var configured = Directory.CreateTempSubdirectory("projects-");
        var settings = FlexibleConfigurationManager.AppSettings.All;
        settings["alternativeProjectsFolderPath"] = configured.FullName;
        try
        {
            Assert.Equal(configured.FullName, SchedulerHost.Create().FolderStorageManager.ProjectsFolder.FullName);

            configured.Delete();
            var host = SchedulerHost.Create();
            Assert.Equal(Path.Combine(host.FolderStorageManager.CurrentUserStorageBaseFolderPath.FullName, "Projects"), host.FolderStorageManager.ProjectsFolder.FullName);
        }
        finally
        {
            // Removing the key restores the default for later tests.
            settings.Remove("alternativeProjectsFolderPath");
        }
    }
}
