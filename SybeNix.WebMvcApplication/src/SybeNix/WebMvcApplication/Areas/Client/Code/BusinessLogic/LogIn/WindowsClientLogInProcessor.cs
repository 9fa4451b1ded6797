/*
 * Answers the Windows client's sign-in requests for one project: password sign-in, automatic
 * sign-in, sign-off and the sign-in dialog's name history. Sign-in and automatic sign-in load the
 * full project to check the user and, on success, bind a fresh session ID to that project and user
 * in the memory cache; sign-off removes the binding. Remembered logins and history go straight to
 * the project's own database through a connection opened per call, with rows keyed by the client's
 * Windows user and machine.
 */
using System.Data;
using Dapper;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;
using SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Database;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Users;
using SybeNix.WebMvcApplication.Code.AI.Api;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.LogIn
{
  using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

  /// <summary>
  /// Signs a Windows client's user in to a project of this server and out again. A successful
  /// sign-in starts a new server session bound to the project and user; a remembered login keeps
  /// only the hash of its token, per Windows user and machine of the client.
  /// </summary>
  public sealed class WindowsClientLogInProcessor(IAppManager appManager, IMemoryCaching cache)
  {
    /// <summary>
    /// Marks the remembered-login rows in the Settings table, so the read, insert and delete
    /// statements touch only those rows.
    /// </summary>
    private const string RememberedLoginScope = "WindowsRememberedLogin";

    public UserLogInResultModel LogIn(UserLogInInfoModel information)
    {
      using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(information.ProjectUnique, appManager);
      Project project = loaded.Project;
      // A null name is treated as empty, and surrounding spaces are dropped before the lookup.
      string userName = (information.UserName ?? string.Empty).Trim();
      User user = project.UserManager.GetUserBySamName(userName, DataCacheUsage.DefaultCacheUsage);
      // CanUserLogin takes the user by reference and reports in hint why a sign-in is refused.
      bool success = UserController.CanUserLogin(project, ref user, userName, information.Password ?? string.Empty, false, out string hint);
      // IsSuccess is true even when the credentials fail: it says the request was handled, while
      // LogInSuccess carries the outcome. A failed sign-in returns the session ID the client sent.
      var result = new UserLogInResultModel
      {
        IsSuccess = true,
        SessionID = information.SessionID,
        ProjectUniqueID = project.UniqueID.ToString(),
        LogInSuccess = success
      };
      if (!success)
      {
        result.AdditionalRemarks = hint;
        return result;
      }

      // Only a successful sign-in gets a new session, and its ID replaces the one the client sent.
      result.SessionID = startSession(project, user);
      result.ProjectUserID = user.ID;
      result.ProjectUserSamName = user.SamName;
      // There are three cases. KeepLoggedIn stores a new token for this Windows user and machine
      // and replaces any older one. Otherwise the stored token is removed, unless
      // PreserveRememberedLogin asks to leave it untouched.
      if (information.KeepLoggedIn)
      {
        // The plain token goes back to the client only here; the database gets the record built
        // from it.
        result.RememberedLoginToken = WindowsRememberedLoginToken.Create();
        storeRememberedLogin(information, WindowsRememberedLoginToken.CreateRecord(user.ID, result.RememberedLoginToken));
      }
      else if (!information.PreserveRememberedLogin)
      {
        storeRememberedLogin(information, null);
      }
      return result;
    }

    /// <summary>
    /// A project without user management signs its auto-login user in; otherwise the remembered
    /// token must match the one stored for this client. No match leaves the user name empty.
    /// </summary>
    public UserLogInAutoCheckResultModel CheckAutoLogIn(UserLogInAutoCheckInfoModel information)
    {
      using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(information.ProjectUnique, appManager);
      Project project = loaded.Project;
      User user = null;
      // Without user management no token is needed, and the configured auto-login user is taken
      // from the static cache.
      if (project.Settings.IsUserManagementDisabled)
      {
        user = project.UserManager.GetUserBySamName(project.Settings.AutoLoginUserName, DataCacheUsage.Static);
      }
      else if (!string.IsNullOrEmpty(information.RememberedLoginToken)
               && WindowsRememberedLoginToken.TryGetUserId(information.RememberedLoginToken, readRememberedLogin(information), out int userId))
      {
        user = project.UserManager.GetUserByID(userId);
      }

      var result = new UserLogInAutoCheckResultModel
      {
        IsSuccess = true,
        SessionID = information.SessionID,
        ProjectUniqueID = project.UniqueID.ToString()
      };
      // A found user must also be a real user who is active and not offboarded. Otherwise the
      // result keeps the client's session ID and carries no user name.
      if (user != null && !user.IsNull && user.IsActive && !ProjectScimOffboarding.IsOffboarded(project, user.ID))
      {
        result.SessionID = startSession(project, user);
        result.AutoLoginProjectUserSamName = user.SamName;
      }
      return result;
    }

    /// <summary>
    /// Ends the session and forgets this client's remembered login.
    /// </summary>
    public UserLogOffResultModel LogOff(UserLogOffInfoModel information)
    {
      // The session binding is dropped only when the client names a session; the remembered login
      // is deleted in every case.
      if (!string.IsNullOrEmpty(information.SessionID))
        AiWindowsSessionBinding.Unbind(cache, information.SessionID);
      using (IDbConnection connection = openProjectDatabase(information))
        deleteRememberedLogin(connection, information);
      return new UserLogOffResultModel { IsSuccess = true, ProjectUniqueID = information.ProjectUnique };
    }

    /// <summary>
    /// The sign-in dialog's history (names entered before) of the client's Windows user.
    /// </summary>
    public UserLogInGetHistoryResultModel GetHistory(UserLogInGetHistoryInfoModel information)
    {
      using IDbConnection connection = openProjectDatabase(information);
      // The history values are looked up by the client's Windows user alone, not by machine.
      return new UserLogInGetHistoryResultModel
      {
        IsSuccess = true,
        SessionID = information.SessionID,
        ProjectUniqueID = information.ProjectUnique,
        Values = connection.GetUserProjectSettings(information.ClientUserUnique)
      };
    }

    public UserLogInSetHistoryResultModel SetHistory(UserLogInSetHistoryInfoModel information)
    {
      using IDbConnection connection = openProjectDatabase(information);
      // Stores the values under the client's Windows user, the same key GetHistory reads them by.
      connection.SetUserProjectSettingsValues(information.ClientUserUnique, information.Values);
      return new UserLogInSetHistoryResultModel { IsSuccess = true, SessionID = information.SessionID };
    }

    private string startSession(Project project, User user)
    {
      // The "N" format gives 32 hex digits without hyphens.
      string sessionId = Guid.NewGuid().ToString("N");
      AiWindowsSessionBinding.Bind(cache, sessionId, project.UniqueID.ToString(), user.ID);
      return sessionId;
    }

    private IDbConnection openProjectDatabase(ClientServerCommunicationToServerBaseModel information)
    {
      // Looks the project up by its unique ID, which searches the search folders once when the ID
      // is not registered yet; a project still unknown after that throws
      // ServerProjectNotFoundException.
      ServerProjectInfo project = ServerProjectInfoCentral.GetProjectInfoByUniqueId(information.ProjectUnique, appManager)
        ?? throw new ServerProjectNotFoundException(information.ProjectUnique, "Project '" + information.ProjectUnique + "' not found.");
      return ProjectDatabaseHelper.GetProjectConnection(project.ConnectionString);
    }

    private string readRememberedLogin(ClientServerCommunicationToServerBaseModel information)
    {
      using IDbConnection connection = openProjectDatabase(information);
      // Null when no row exists for this Windows user and machine.
      return connection.QueryFirstOrDefault<string>(
        "SELECT [Value] FROM [Settings] WHERE [Scope] = @Scope AND [UserName] = @UserName AND [ComputerName] = @ComputerName",
        new { Scope = RememberedLoginScope, UserName = information.ClientUserUnique, ComputerName = information.ClientMachineUnique });
    }

    /// <summary>
    /// A null record only removes the stored one.
    /// </summary>
    private void storeRememberedLogin(ClientServerCommunicationToServerBaseModel information, string record)
    {
      using IDbConnection connection = openProjectDatabase(information);
      // Deleting first means these writes leave at most one row per scope, Windows user and
      // machine.
      deleteRememberedLogin(connection, information);
      if (record != null)
        connection.Execute(
          "INSERT INTO [Settings] ([Scope], [UserName], [ComputerName], [Name], [Value]) VALUES (@Scope, @UserName, @ComputerName, 'RememberedLogin', @Value)",
          new { Scope = RememberedLoginScope, UserName = information.ClientUserUnique, ComputerName = information.ClientMachineUnique, Value = record });
    }

    private static void deleteRememberedLogin(IDbConnection connection, ClientServerCommunicationToServerBaseModel information)
    {
      connection.Execute(
        "DELETE FROM [Settings] WHERE [Scope] = @Scope AND [UserName] = @UserName AND [ComputerName] = @ComputerName",
        new { Scope = RememberedLoginScope, UserName = information.ClientUserUnique, ComputerName = information.ClientMachineUnique });
    }
  }
}
