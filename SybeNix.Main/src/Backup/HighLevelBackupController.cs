/*
 * Checks whether a project backup is due, asks the user, and then creates the backup on a
 * background worker behind a progress window. CheckCreateBackup stops early unless the backup is
 * due on schedule or forced by configuration, the user may create backups, and the user answers
 * Yes. It then records the current user's SamName on the main form, has the server backend close
 * its connections, and runs the backup. Afterwards it sets the current user again and shows a
 * success message only when the run neither failed nor was cancelled. The project and user are
 * read once from MainHost.Current when the controller is built.
 */
#nullable enable
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Main;
using SybeNix.Main.Properties;
using SybeNix.Main.ServerBackend;
using SybeNix.Runtime.Code.BackupAndRestore.Backup;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Generic;

namespace SybeNix.Main.Backup;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

internal class HighLevelBackupController
{
    private readonly MainForm _form;
    private readonly IBackupEnvironment _backupEnvironment;
    private readonly Project _webProject;
    private readonly User? _user;

    public HighLevelBackupController(IBackupEnvironment backupEnvironment, MainForm form)
    {
        _backupEnvironment = backupEnvironment;
        _form = form;
        _webProject = MainHost.Current.CurrentProject;
        _user = MainHost.Current.CurrentUser;
    }

    public void CheckCreateBackup()
    {
        // Either the schedule says a backup is due or the forceCreateBackup setting is on; the
        // same flag is passed on to CreateScheduledBackup inside the worker.
        var shouldCreate = new ProjectBackupSettings(_webProject, _backupEnvironment).ShouldCreateScheduledBackupNow ||
                           forceCreateBackup;
        if (!shouldCreate)
        {
            return;
        }

        var controller = new ProjectUserActionsController(_webProject, _user);
        if (!controller.CanCreateBackup())
        {
            return;
        }

        var result = BackupNowMessageBoxForm.ShowAsMessageBox(_form);

        if (result != DialogResult.Yes)
        {
            return;
        }

        // Kept in a local so the same user can be set again with SetCurrentUser after the progress
        // window closes.
        var user = _user;
        MainHost.Current.MainForm.OneTimeLoginUserSamName = user?.SamName;

        var success = false;

        var parameters = new BackgroundWorkerLongProgressGuiParameters
        {
            Worker = (sender, e) =>
            {
                var worker = (BackgroundWorker)sender;
                try
                {
                    // This blocking call asks the server backend to fully close connections before
                    // the backup starts; its result model is discarded.
                    _ = ServerBackendCallerUiHelper.CallServerBackendService<GenericActionInfoModel, GenericActionResultModel>(
                        new ServerBackendCallerUiJsonInformation<GenericActionInfoModel, GenericActionResultModel>
                        {
                            CallKind = ServerBackendCallKind.CallDirectlyBlocking,
                            MethodName = "GenericAction",
                            InputModel = new GenericActionInfoModel
                            {
                                Action = "FullyCloseConnections"
                            }
                        });

                    new ProjectBackupController(_webProject, _backupEnvironment).CreateScheduledBackup(
                        worker.ToCancelable(), forceCreateBackup);
                    // Set only when the connection call and the backup both return without
                    // throwing.
                    success = true;
                }
                catch (OperationCanceledException)
                {
                    // Ignore cancel exceptions!
                }
                catch (Exception exp)
                {
                    // Exceptions that count as cancellation by IsOperationCanceledException are
                    // dropped like OperationCanceledException; any other exception is rethrown and
                    // reaches RunWorkerCompleted as args.Error.
                    if (!exp.IsOperationCanceledException())
                    {
                        throw;
                    }
                }
            },
            RunWorkerCompleted = (_, args) =>
            {
                if (args != null)
                {
                    // Errors that are not cancellations are rethrown here; a cancellation error or
                    // the Cancelled flag resets success so no success message appears.
                    if (args.Error != null && !args.Error.IsOperationCanceledException())
                    {
                        throw args.Error;
                    }

                    if (args.Error != null || args.Cancelled)
                    {
                        success = false;
                    }
                }
            },
            Text = Resources.BackIsCreated,
            CancellationMode = ProgressCancellationMode.Cancelable
        };
        // The empty block only disposes the progress GUI; the statements after it read the success
        // flag that the worker and completion handlers set.
        using (new BackgroundWorkerLongProgressGui(parameters))
        {
        }

        _ = MainHost.Current.SetCurrentUser(user);

        if (success)
        {
            // Shown only on success, with the default close countdown so the box can close by
            // itself.
            _ = MyMessageBox.Show(new MyMessageBoxInformation
            {
                Owner = _form,
                Text = Resources.BackupSuccessfullyCreated,
                Caption = AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.OK,
                Icon = MessageBoxIcon.Information,
                CloseCountDown = MyMessageBoxInformation.DefaultCloseCountDown,
                VisualCloseCountDown = true
            });
        }
    }

    /// <summary>
    /// The setting is read and converted on each access, so CheckCreateBackup reads it twice: once
    /// in the gate and once inside the worker.
    /// </summary>
    private static bool forceCreateBackup => ConvertHelper.ToBoolean(
        FlexibleConfigurationManager.AppSettings["forceCreateBackup"]);
}
