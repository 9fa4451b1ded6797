/*
 * Asks the server backend's UserList method for the user list result, optionally flagging that
 * something changed, and stores the reply in a static property shared by every instance. The two
 * shorter overloads forward to the project overload with a null project, so they never clear
 * project caches.
 */
using Newtonsoft.Json;
using SybeNix.Main.ServerBackend;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Users;

namespace SybeNix.Main.UserManagement
{
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
	public sealed class UserBackendCommunicationController
	{
    /// <summary>
    /// Holds the result of the most recent success or error from any call. It is null after an
    /// error whose exception carries no result text.
    /// </summary>
    public static UserListResultModel NotifyResult { get; private set; }

    public void NotifyUsers(bool somethingChanged = false, ServerBackendCallKind callKind = ServerBackendCallKind.FireAndForgetInThreadPool)
    {
      this.NotifyUsers((Project) null, somethingChanged, callKind);
    }

    public void NotifyUsers(ServerBackendCallKind callKind)
    {
      this.NotifyUsers((Project) null, false, callKind);
    }

    public void NotifyUsers(
      Project project,
      bool somethingChanged = false,
      ServerBackendCallKind callKind = ServerBackendCallKind.FireAndForgetInThreadPool)
    {
      ServerBackendCallerUiHelper.CallServerBackendService<UserListInfoModel, UserListResultModel>(new ServerBackendCallerUiJsonInformation<UserListInfoModel, UserListResultModel>()
      {
        HintProject = project,
        CallKind = callKind,
        MethodName = "UserList",
        InputModel = new UserListInfoModel() { SomethingChanged = somethingChanged },
        OnSuccess = (r =>
        {
          UserBackendCommunicationController.NotifyResult = r;
          // Caches are cleared only when the server asks for a reload and a project was given.
          if (!r.MustReloadUsers || project == null)
            return;
          project.ClearAllCaches(true);
        }),
        OnError = (x =>
        {
          // The error reply's JSON is read from the exception's ResultObject entry, and the error
          // is still rethrown afterwards.
          string str = x.Data[(object) "ResultObject"] as string;
          UserBackendCommunicationController.NotifyResult = string.IsNullOrEmpty(str) ? (UserListResultModel) null : JsonConvert.DeserializeObject<UserListResultModel>(str);
          return ErrorHandlingResult.Throw;
        }),
        ThreadPoolDescription = "Notifying server about project users."
      });
    }
	}
}
