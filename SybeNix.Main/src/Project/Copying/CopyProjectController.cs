/*
 * Copies a project into a destination folder and reports the folder actually used. CopyProject
 * picks that folder, and doCopy seeds it from the host's blank stationary folder. doCopy then
 * moves the database into either a local VistaDB file or a supplied configuration, rewrites and
 * reloads the copied project, and copies attachments. The shared Cancelable is checked before
 * starting, for every copied file and during the move. If anything fails, the destination folder
 * is deleted and the exception is rethrown.
 */
using System.IO;
using System.Windows.Forms;
using VistaDB;
using VistaDB.Provider;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using VelbeLio;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Generic;
using SybeNix.Main.AppHost;
using SybeNix.Main.ServerBackend;
using SybeNix.Runtime.Code.Helper;
using RuntimeProject = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

namespace SybeNix.Main.Project.Copying;

internal sealed class CopyProjectController
{
    /// <summary>
    /// Every cancellation check in this class goes through this one instance.
    /// </summary>
    Cancelable? bat;

    public CopyProjectController(Cancelable cancelable)
    {
        this.bat = cancelable;
    }

    public CopyProjectResult CopyProject(CopyProjectInformation information)
    {
        var result = new CopyProjectResult();
        CancelHelper.CheckThrowCancel(bat, null);
        var destinationPath = information.DestinationFolderPath;
        Directory.CreateDirectory(destinationPath);

        // A non-empty target gets a subfolder instead, so existing files are never mixed in. For
        // example, with C:\Out holding files and the project folder named Demo, the copy goes to
        // C:\Out\Demo. If C:\Out\Demo already exists, the copy goes to C:\Out\Demo (ticks), where
        // ticks is the current DateTime.Now.Ticks value.
        if (!ZspIOHelper.IsDirectoryEmpty(destinationPath))
        {
            var projectFolderName = information.Project.BaseFolderPath.Name;
            var new_destination_path = ZspPathHelper.Combine(destinationPath, projectFolderName);

            if(Directory.Exists(new_destination_path))
                destinationPath = ZspPathHelper.Combine(destinationPath, $"{projectFolderName} ({DateTime.Now.Ticks})");
            else
                destinationPath = new_destination_path;
        }

        try
        {
            doCopy(information, destinationPath);
        }
        catch
        {
            // When the target was empty and used directly, this deletes that whole folder,
            // including the one created above.
            ZspSafeFileOperations.SafeDeleteDirectory(destinationPath);
            throw;
        }

        result.DestinationFolderPath = destinationPath;
        return result;
    }

    private void doCopy(CopyProjectInformation information, string destinationFolderPath)
    {
        var projectConfigFileName = information.Project.ConfigFilePath.Name;

        // Cancellation is checked once per copied file. When not cancelled, the callback returns
        // true.
        var syncSink = new CopyFileEventsSync
        {
            ProgressFile = (_, _) =>
            {
                CancelHelper.CheckThrowCancel(bat, null);
                return true;
            }
        };

        // copy sqlite datbase and other files/folders
        SybeNixFileHelper.CopyFolderTree(MainHost.Current.StationaryNewBlankFolder.FullName, destinationFolderPath, syncSink);
        
        var movingConfig = MoveConfigurationHelper.Create(information.Project);
        IMoveConfiguration destinationConfiguration;
        RuntimeProject? destinationProject = null;

        // Without a supplied configuration, the database becomes the VistaDB file inside the
        // copied folder. It is converted to the latest format first.
        if (information.DestinationDatabaseConfiguration == null)
        {
            VistaDBConvertHelper.CheckConvertToVistaDBLatest(new DirectoryInfo(destinationFolderPath));
            var database_path = ZspPathHelper.Combine(destinationFolderPath, RuntimeProject.FixVistaDBFileName);

            destinationConfiguration = new VistaDBMoveConfiguration();
            destinationConfiguration.Initialize(new VistaDBConnectionStringBuilder
            {
                DataSource = database_path,
                OpenMode = VistaDBDatabaseOpenMode.NonexclusiveReadWrite,
                Pooling = true
            });
        }
        else
        {
            destinationConfiguration = information.DestinationDatabaseConfiguration;
        }

        try
        {
            // fully close connections, just in case if there is connection pooling left
            var fullClose = new SybeNix.RuntimeClientServerShared.CommunicationModels.Generic.GenericActionInfoModel
            {
                Action = "FullyCloseConnections"
            };

            // This blocking backend call runs before the mover opens any database, so pooled
            // connections are closed first.
            ServerBackendCallerUiHelper.CallServerBackendService<GenericActionInfoModel, GenericActionResultModel>(
                new ServerBackendCallerUiJsonInformation<GenericActionInfoModel, GenericActionResultModel>
                {
                    CallKind = ServerBackendCallKind.CallDirectlyBlocking,
                    MethodName = "GenericAction",
                    InputModel = fullClose
                });

            // copy project database and modify its project configuration
            using (var mover = new ProjectMover(movingConfig, destinationConfiguration, _ => CancelHelper.CheckThrowCancel(bat, null)))
            {
                // The project is loaded twice. The first load gives the mover a project whose
                // configuration it can adjust.
                mover.Move();
                destinationProject = new RuntimeProject(new ProjectCreationInformation
                {
                    Context = ProjectContext.Create(MainHost.Current)
                });

                destinationProject.Load(new DirectoryInfo(destinationFolderPath));

                mover.AdjustProjectConfiguration(destinationProject);

                // reload
                destinationProject = new RuntimeProject(new ProjectCreationInformation
                {
                    Context = ProjectContext.Create(MainHost.Current)
                });

                destinationProject.Load(new DirectoryInfo(destinationFolderPath));
                destinationProject.ResetUniqueID();
                destinationProject.Store();
                destinationProject.Settings.Store();
            }

            // copy attachments
            var sourceAttachmentsFolderPath = information.Project.AttachmentsBaseFolderPath;
            // Attachments are copied only after the reload, because the target path comes from the
            // copied project.
            var destinationAttachmentsPath = destinationProject.AttachmentsBaseFolderPath;
            SybeNixFileHelper.CopyFolderTree(sourceAttachmentsFolderPath.FullName, destinationAttachmentsPath.FullName, syncSink);
        }
        catch
        {
            // This cleanup mirrors the success path. destinationProject is still null if the
            // failure happened before it was created.
            destinationConfiguration.Dispose();
            destinationProject?.Close(null, false);
            VistaDBConnection.ClearAllPools();
            throw;
        }

        var destinationProjectConfigFile = destinationProject.ConfigFilePath;
        destinationConfiguration.Dispose();
        destinationProject.Close(null, false);

        // Clearing pools, collecting garbage, pumping messages and collecting again frees pooled
        // connections and finalizable handles before the config file is renamed.
        VistaDBConnection.ClearAllPools();
        GCHelper.FullCollect(true);
        Application.DoEvents();
        GCHelper.FullCollect(true);

        // The copied config file is given the source project's config file name.
        File.Move(destinationProjectConfigFile.FullName, ZspPathHelper.Combine(destinationProjectConfigFile.DirectoryName, projectConfigFileName));
    }
}

/// <summary>
/// Project and DestinationFolderPath are read without null checks, so callers must set both.
/// </summary>
internal sealed class CopyProjectInformation
{
    public RuntimeProject? Project { get; set; }
    public string? DestinationFolderPath { get; set; }
    public IMoveConfiguration? DestinationDatabaseConfiguration { get; set; }
}

/// <summary>
/// Holds the requested folder or, when that was not empty, the subfolder chosen inside it.
/// </summary>
internal sealed class CopyProjectResult
{
    public string? DestinationFolderPath { get; set; }
}
