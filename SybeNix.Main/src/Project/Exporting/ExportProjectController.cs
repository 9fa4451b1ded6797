using QuickUploader.WebApiAccessor;
using QuickUploader.WebApiAccessor.Models;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Common.IO.Compression;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Properties;
using SybeNix.Main.WebAccess;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using VistaDB;
using VistaDB.Provider;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using ZetaShortPaths;

namespace SybeNix.Main.Project.Exporting;
// The program's Project namespace would hide the project class here.
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>What the export wizard exports: the project, where to, and whether and to whom the archive is uploaded.</summary>
public sealed class ExportProjectInformation
{
    public Project Project { get; set; }
    public bool IncludeAttachments { get; set; }
    public string DestinationFolderPath { get; set; }
    public bool AlsoUpload { get; set; }
    /// <summary>Uploaded for the maker's support, rather than to <see cref="DiscreteReceiverEMail"/>.</summary>
    public bool UploadToZetaSupport { get; set; }
    public string DiscreteReceiverEMail { get; set; }
}

public sealed class ExportProjectResult
{
    /// <summary>The ZIP archive written.</summary>
    public string DestinationFilePath { get; set; }
}

/// <summary>A step of the export, reported to the wizard.</summary>
public sealed class ExportProjectProgressInfo
{
    public string Text { get; set; }
    /// <summary>The step must not be interrupted.</summary>
    public bool DisableCancel { get; set; }
    /// <summary>Run on the UI thread, for a proxy dialog a step needs.</summary>
    public Action ProxyProtect { get; set; }
}

/// <summary>
/// Exports a project as the web server's backup page does: a copy into a new project database (its attachments if
/// asked), with an export administrator when the project has users, zipped into the destination folder; then
/// optionally uploaded with QuickUploader to the upload server (setting <c>uploadServerUrl</c>).
/// </summary>
public sealed class ExportProjectController(Cancelable cancelable, Action<ExportProjectProgressInfo> progress)
{
    private const string SupportReceiverEMail = "project-upload@vendor.example";

    public ExportProjectResult ExportProject(ExportProjectInformation information)
    {
        var project = information.Project;
        var host = project.Context.Host;
        var tempSessionFolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        FileInfo archive;
        try
        {
            report(Resources.ExportProjectCopying, true);
            var exportFolder = new DirectoryInfo(Path.Combine(tempSessionFolderPath, project.BaseFolderPath?.Name ?? project.Name));
            SybeNixFileHelper.CopyFolderTree(host.StationaryNewBlankFolder.FullName, exportFolder.FullName, new CopyFileEventsSync { ProgressFile = (_, _) => true });
            var exportProject = createExportDatabase(project, exportFolder);
            try
            {
                cancelable.CheckThrowCancel();
                if (information.IncludeAttachments && project.AttachmentsBaseFolderPath.Exists)
                {
                    report(Resources.ExportProjectAttachments, false);
                    SybeNixFileHelper.CopyFolderTree(project.AttachmentsBaseFolderPath.FullName, exportProject.AttachmentsBaseFolderPath.FullName,
                        new CopyFileEventsSync { ProgressFile = (_, _) => cancelable(null) != CancelMode.Cancel });
                }
                createExportAdministrator(exportProject);
                var sourceConfigFileName = project.ConfigFilePath.Name;
                var destinationConfigFilePath = exportProject.ConfigFilePath;
                exportProject.Close(null, false);
                closeConnections(project);
                var targetConfigFilePath = Path.Combine(destinationConfigFilePath.DirectoryName ?? string.Empty, sourceConfigFileName);
                if (!string.Equals(destinationConfigFilePath.FullName, targetConfigFilePath, StringComparison.OrdinalIgnoreCase))
                    File.Move(destinationConfigFilePath.FullName, targetConfigFilePath, overwrite: true);

                report(Resources.ExportProjectCompressing, false);
                archive = compress(project, exportFolder, new DirectoryInfo(information.DestinationFolderPath));
            }
            finally
            {
                exportProject.Close(null, false);
                closeConnections(project);
            }
        }
        finally
        {
            _ = tempSessionFolderPath.SafeDeleteDirectory();
        }

        if (information.AlsoUpload)
        {
            report(Resources.ExportProjectUploading, true);
            upload(project, archive, information.UploadToZetaSupport ? SupportReceiverEMail : information.DiscreteReceiverEMail?.Trim());
        }
        return new ExportProjectResult { DestinationFilePath = archive.FullName };
    }

    private void report(string text, bool disableCancel) => progress?.Invoke(new ExportProjectProgressInfo { Text = text, DisableCancel = disableCancel });

    private static void closeConnections(Project project)
    {
        VistaDBConnection.ClearAllPools();
        // Only a project on SQL Server has SqlClient pools (SqlClient's start calls Windows' kernel32, which Mono lacks).
        if (project.Settings.IsSqlServerDatabase)
            Microsoft.Data.SqlClient.SqlConnection.ClearAllPools();
    }

    private static Project createExportDatabase(Project sourceProject, DirectoryInfo exportFolder)
    {
        closeConnections(sourceProject);
        IMoveConfiguration sourceConfiguration = null;
        IMoveConfiguration destinationConfiguration = null;
        Project destinationProject = null;
        try
        {
            sourceConfiguration = MoveConfigurationHelper.Create(sourceProject);
            VistaDBConvertHelper.CheckConvertToVistaDBLatest(exportFolder);
            destinationConfiguration = new VistaDBMoveConfiguration();
            destinationConfiguration.Initialize(new VistaDBConnectionStringBuilder
            {
                DataSource = Path.Combine(exportFolder.FullName, Project.FixVistaDBFileName),
                OpenMode = VistaDBDatabaseOpenMode.AutoNoWait,
                Pooling = true
            });
            using (var moveTool = new ProjectMover(sourceConfiguration, destinationConfiguration, _ => { }))
            {
                // The mover owns both configurations now.
                sourceConfiguration = null;
                destinationConfiguration = null;
                moveTool.Move();
                destinationProject = new Project(new ProjectCreationInformation { Context = ProjectContext.Create(sourceProject.Context.Host) });
                destinationProject.Load(exportFolder, ProjectLoadMode.DoNotModifyBlankStationaryData);
                moveTool.AdjustProjectConfiguration(destinationProject);
            }
            var result = destinationProject;
            destinationProject = null;
            return result;
        }
        finally
        {
            sourceConfiguration?.Dispose();
            destinationConfiguration?.Dispose();
            destinationProject?.Close(null, false);
            closeConnections(sourceProject);
        }
    }

    /// <summary>The maker's support signs in to the exported project as an administrator of its own.</summary>
    private static void createExportAdministrator(Project destinationProject)
    {
        if (destinationProject.Settings.IsUserManagementDisabled) return;
        var adminGroup = destinationProject.UserManager.GetAllUserGroups().FirstOrDefault(group => group.Role == UserRole.Administrator);
        if (adminGroup == null)
        {
            adminGroup = destinationProject.UserManager.CreateNewUserGroup();
            adminGroup.Role = UserRole.Administrator;
            adminGroup.Name = "Export Administrators";
            adminGroup.Store();
        }
        var admin = destinationProject.UserManager.CreateNewUser();
        admin.SamName = "vendor_admin";
        admin.Name = "Export Administrator";
        admin.Store();
        adminGroup.AddUser(admin);
    }

    private FileInfo compress(Project project, DirectoryInfo exportFolder, DirectoryInfo destinationFolder)
    {
        destinationFolder.Create();
        var safeFolderName = SybeNixStringHelper.MakeValidFolderName(project.BaseFolderPath?.Name ?? project.Name);
        if (string.IsNullOrWhiteSpace(safeFolderName)) safeFolderName = "Projekt";
        var archivePath = Path.Combine(destinationFolder.FullName, $"Export - {safeFolderName} - {DateTime.Now:yyyyMMdd-HHmmss}-{DateTime.Now.Ticks}.garravio.zip");
        var items = new CompressHeterogeneousInfos();
        items.AddFolder(exportFolder.FullName, new ZipEventSink { BeforeAddFile = (_, _) => true }, DeepMode.Deep, PathSaveMode.KeepRelativePathsFromStartFolder);
        CompressionHelper.CompressHeterogeneousToFile(items, cancelable, archivePath);
        return new FileInfo(archivePath);
    }

    private static void upload(Project project, FileInfo archive, string receiverEMail)
    {
        var uploadServerUrl = MainHost.Current.GetValue("uploadServerUrl");
        var manager = new HighLevelManager(new ServerInformation
        {
            ApiKey = MainHost.Current.GetValue("uploadServerApiKey"),
            EMail = "quick-uploader@vendor.example",
            Proxy = WebServiceManager.Current.WebProxy,
            BaseUrl = string.IsNullOrEmpty(uploadServerUrl) ? "https://upload-api.vendor.example/" : uploadServerUrl,
            RequestTimeoutSeconds = 1200
        });
        // Only a receiver named by address gets the link without the password.
        var referenceOnly = receiverEMail.IsValidEMailAddress();
        Task.Run(() => manager.UploadFilesOrFolders([archive.FullName], [], string.Format(Resources.ExportProjectSubject, AppVersionInfo.Version, project.Name),
            project.Name, [receiverEMail], "en",
            passwordHandling: new PasswordHandling { Use = !referenceOnly, Password = GarravioKnownSettings.GarravioPassword, PasswordMode = UploadPasswordMode.Enforce },
            cleanFileNamesNeeded: true, progressDelegate: _ => Task.CompletedTask, default,
            customFileName: "Daten" + archive.Extension, projectInformationFilesSenderEMail: "noreply@vendor.example")).GetAwaiter().GetResult();
    }
}
