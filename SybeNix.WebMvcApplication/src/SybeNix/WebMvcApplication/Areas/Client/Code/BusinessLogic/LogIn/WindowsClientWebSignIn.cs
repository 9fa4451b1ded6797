/*
 * Maps a Windows client's cached session binding to a web sign-in identity for a project user.
 * ResolveIdentity looks up the binding by session ID and requires its project and user to match
 * the request. It then asks CanUseIdentity to confirm in the project database that the user is
 * active and not offboarded. A missing binding or an unusable identity gives null, while a binding
 * naming another project or user throws.
 */
using RuntimeWebMain.AI;
using RuntimeWebMain.Services;
using System.Globalization;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Database;
using SybeNix.WebMvcApplication.Code.AI.Api;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.LogIn
{
  public static class WindowsClientWebSignIn
  {
    public static WinWebInitiateLogInInformation? ResolveIdentity(IMemoryCaching cache,
        ClientServerCommunicationToServerBaseModel information, IAppManager? appManager = null)
    {
      AiRequestContext? context = AiWindowsSessionBinding.Resolve(cache, information.SessionID);
      if (context is null)
      {
        return null;
      }
      // Project comparison ignores case, and the user reference must be plain digits: "42" matches
      // ProjectUserID 42, but " 42" or "+42" fails under NumberStyles.None and throws.
      if (!string.Equals(context.ProjectReference, information.ProjectUnique, StringComparison.OrdinalIgnoreCase)
          || !int.TryParse(context.UserReference, NumberStyles.None, CultureInfo.InvariantCulture, out int userId)
          || userId <= 0
          || userId != information.ProjectUserID)
      {
        throw new UnauthorizedAccessException(Resources.AccountRes.ClientSessionRequiresLogin);
      }
      // Without an app manager the database check cannot run, so even a valid binding returns
      // null.
      if (appManager is not null && CanUseIdentity(appManager, context.ProjectReference, userId))
      {
        return new WinWebInitiateLogInInformation
        {
          ProjectUnique = context.ProjectReference,
          ProjectUserID = userId
        };
      }
      return null;
    }
    internal static bool CanUseIdentity(IAppManager appManager, string projectUnique, int userId)
    {
      // Rejects a non-GUID project key before any project lookup or database connection.
      if (userId <= 0 || !Guid.TryParse(projectUnique, out _))
      {
        return false;
      }
      ServerProjectInfo? project = ServerProjectInfoCentral.GetProjectInfoByUniqueId(projectUnique, appManager, ensureProjectDirectoryStateIsCheckedForConsistency: false);
      if (project?.ConnectionString is not string connectionString)
      {
        return false;
      }
      using System.Data.IDbConnection connection = ProjectDatabaseHelper.GetProjectConnection(connectionString);
      // Requires exactly one active row for the ID and then that the user is not offboarded; the
      // connection is disposed when the method returns.
      return Dapper.SqlMapper.ExecuteScalar<int>(connection,
          "SELECT COUNT(*) FROM [Users] WHERE [ID] = @UserId AND [IsActive] = 1", new { UserId = userId }) == 1
          && !ProjectScimOffboarding.IsOffboarded(connection, userId);
    }
    public static string LoginPath(ClientServerCommunicationToServerBaseModel information)
    {
      return "project/account/login?projectUnique=" + Uri.EscapeDataString(information.ProjectUnique ?? string.Empty);
    }
  }
}
