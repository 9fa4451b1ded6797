/*
 * Drives project login and logoff for the desktop client through four entry points: an interactive
 * dialog, a command-line user name and password sent to the server backend, a check against a
 * remembered login token, and logoff. Each successful login resolves a User from the project's
 * UserManager and passes it to MainHost.Current.SetCurrentUser. All four methods write that same
 * current-user state. Remembered tokens are read and cleared through
 * ProjectRememberedLoginTokenStore. Logoff clears the token for a loaded project, then clears the
 * current user, and only then notifies the backend without waiting for an answer.
 */
using SybeNix.Main.AppHost;
using SybeNix.Main.ErrorHandling;
using SybeNix.Main.ServerBackend;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Main.LogIn;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

internal static class ProjectLogInUiController
{
    public static void DoLogIn(System.Windows.Forms.IWin32Window owner, Project project)
    {
        using(var form = new ProjectLoginForm(project))
        {
            // Only an OK result logs in. Cancelling or closing the dialog throws
            // MessageBoxException, so every caller has to expect that exception instead of a
            // return value.
            if(form.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK)
            {
                // The user is looked up locally by the SAM name the dialog reports. Unlike the
                // other two login paths, this branch does not check IsNull or IsActive here.
                User user = project.UserManager.GetUserBySamName(form.UserSamName);
                MainHost.Current.SetCurrentUser(user);
            }
            else
            {
                throw new MessageBoxException(owner);
            }
        }
    }

    public static bool LogInFromCommandLine(Project project, string userName, string password)
    {
        // Blocks the calling thread until the backend's "LogIn" method answers. Its result tells
        // whether the login succeeded and which project user ID it belongs to.
        var result = ServerBackendCallerUiHelper.CallServerBackendService(new ServerBackendCallerUiJsonInformation<SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn.UserLogInInfoModel, SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn.UserLogInResultModel>()
        {
            HintProject = project,
            CallKind = ServerBackendCallKind.CallDirectlyBlocking,
            MethodName = "LogIn",
            InputModel = new RuntimeClientServerShared.CommunicationModels.LogIn.UserLogInInfoModel()
            {
                UserName = userName,
                Password = password,
                PreserveRememberedLogin = true,
            },
        });

        // Two kinds of failure stop here before any local lookup: a rejected login, or an accepted
        // one with an ID of 0 or below. For example, LogInSuccess = true with ProjectUserID = 0
        // returns false.
        if(!result.LogInSuccess || result.ProjectUserID <= 0)
            return false;

        User user = project.UserManager.GetUserByID(result.ProjectUserID);
        // Even after the server accepts the login, the login fails if the local user is missing,
        // is a null placeholder (IsNull) or is deactivated.
        if(user == null || user.IsNull || !user.IsActive)
            return false;

        MainHost.Current.SetCurrentUser(user);
        return true;
    }

    public static bool CheckAutoLogIn(Project project)
    {
        // Sends the locally stored token to the backend, which answers with the SAM name of the
        // user to log in automatically. Load yields null when no token is stored or the stored one
        // cannot be decrypted.
        var result = ServerBackendCallerUiHelper.CallServerBackendService(new ServerBackendCallerUiJsonInformation<SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn.UserLogInAutoCheckInfoModel, SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn.UserLogInAutoCheckResultModel>()
        {
            HintProject = project,
            CallKind = ServerBackendCallKind.ShowProgressDialogIfApplicable,
            MethodName = "CheckAutoLogIn",
            InputModel = new RuntimeClientServerShared.CommunicationModels.LogIn.UserLogInAutoCheckInfoModel()
            {
                RememberedLoginToken = ProjectRememberedLoginTokenStore.Load(project),
            },
        });

        // The SAM name from the server is resolved through the user cache with Default usage. A
        // missing, placeholder or inactive user makes auto-login return false, with no current
        // user set.
        User user = project.UserManager.GetUserBySamName(result.AutoLoginProjectUserSamName, Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.Default);

        if(user != null && !user.IsNull && user.IsActive)
        {
            MainHost.Current.SetCurrentUser(user);
            return true;
        }

        return false;
    }

    public static void DoLogOff()
    {
        Project project = MainHost.Current.CurrentProject;
        // Without a loaded project there is no token key to clear, so only the current user is
        // reset.
        if(project != null && project.IsLoaded)
        {
            // Saving null overwrites the stored token with an empty value, so the next
            // CheckAutoLogIn sends no token.
            ProjectRememberedLoginTokenStore.Save(project, null);
        }

        // The local user is cleared before the backend call, so logoff takes effect locally
        // whatever happens to that call.
        MainHost.Current.SetCurrentUser(null);

        // Fire-and-forget on the thread pool: neither the result nor a failure of "LogOff" reaches
        // this method. No HintProject is passed here.
        ServerBackendCallerUiHelper.CallServerBackendService(new ServerBackendCallerUiJsonInformation<SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn.UserLogOffInfoModel, SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn.UserLogOffResultModel>()
        {
            CallKind = ServerBackendCallKind.FireAndForgetInThreadPool,
            MethodName = "LogOff",
            InputModel = new RuntimeClientServerShared.CommunicationModels.LogIn.UserLogOffInfoModel(),
        });
    }
}
