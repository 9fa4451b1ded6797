/*
 * To-server login request with user name, password, two login-persistence flags and a dictionary
 * of settings values; both flags default to false when unset.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.LogIn;

public sealed class UserLogInInfoModel : ClientServerCommunicationToServerBaseModel
{
    public string UserName { get; set; }

    public string Password { get; set; }

    public bool KeepLoggedIn { get; set; }

    public bool PreserveRememberedLogin { get; set; }

    public System.Collections.Generic.Dictionary<string, string> SettingsValues { get; set; }
}
